/*
 * Moves a pet into and out of its owner's vehicle seat in response to the owning player's
 * get-in/get-out event. When the player enters a vehicle that has a PlacementHost, the pet claims
 * a free VehiclePlace, and a coroutine walks it to the seat's enter point, turns it toward the
 * seat and hands it to the place-arrival path. If time runs out while the pet is off-screen, the
 * coroutine snaps it into the seat instead. When the player leaves, a second coroutine revalidates
 * the held place, turns the pet and jumps it to the exit point, after which it follows its owner
 * again. Both coroutines are kept as re-creatable enumerators so that OnEnable can continue them
 * after the object was disabled.
 */
using Game.Character.CharacterController;
using Game.Vehicle;
using PetSystem;
using PlacementSystem.Instances;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PetHostedObject : HostedObject
{
    /// <summary>
    /// The pet whose colliders, rigidbody, navigation agent and animator are switched between the
    /// seated and the free state.
    /// </summary>
    [SerializeField]
    private PetEntity petEntity;
    /// <summary>
    /// Seconds, counted from the start of the walk-in, after which the pet may be snapped into the
    /// seat; the snap also needs the pet to be outside the main camera's view.
    /// </summary>
    private const float maxEnterTime = 5f;
    private Player player;
    /// <summary>
    /// Obstacle added to the vehicle during the walk-in; AddObstacle adds a new one only while this
    /// is null.
    /// </summary>
    private NavMeshObstacle obstacle;
    /// <summary>
    /// A non-null value means a walk-in is pending or running; OnEnable and the exit branch of the
    /// vehicle handler both check it.
    /// </summary>
    private EnumeratorCreater ComeToEnterPositionEnumerator;
    private CoroutineSetuper ComeToEnterPositionCoroutineSetuper;
    private EnumeratorCreater ExitPositionEnumerator;
    private CoroutineSetuper ExitPositionCoroutineSetuper;
    private float destinationUpdateTime = 0.1f;
    /// <summary>
    /// Seat claimed when the player got in; the deep-water exit uses its exit point, and every exit
    /// clears it.
    /// </summary>
    private VehiclePlace enterVehiclePlace;
    #region Unity
    /// <summary>
    /// Once validation ends with a place set, physics and navigation are switched off and the pet
    /// jumps to the place. It is parented to a VehiclePlace first so it rides along with the
    /// vehicle, and the jump callback seats it through EndJumpToCar.
    /// </summary>
    protected override void EndWaitValidatePlaceProccesing()
    {
        if (DesiredPlace != null)
        {
            petEntity.colliderManager.OffColliders();
            petEntity.rigidbody.isKinematic = true;
            petEntity.navigateAgent.enabled = false;
            VehiclePlace vepiclePlace = DesiredPlace as VehiclePlace;
            if (vepiclePlace != null)
            {
                petEntity.transform.SetParent(vepiclePlace.transform);
            }
            petEntity.animatorController.Jump(DesiredPlace.Position, () =>
            {
                EndJumpToCar(vepiclePlace);
            });
        }
    }
    private void Awake()
    {
        ComeToEnterPositionCoroutineSetuper = new CoroutineSetuper(this);
        ExitPositionCoroutineSetuper = new CoroutineSetuper(this);
        // The owner-switch event is static and shared by all pets, so the handler filters by pet.
        // An owner already set before Awake is handled at once, as if it had just been assigned.
        PetEntity.OnSwitchOnwer += SwitchOwnerHandler;
        if (petEntity.Owner != null)
        {
            SwitchOwnerHandler(petEntity, null, petEntity.Owner);
        }
    }
    private void OnDestroy()
    {
        // Removing the handler from the static event stops it from reaching the destroyed object.
        PetEntity.OnSwitchOnwer -= SwitchOwnerHandler;
        if (player != null)
        {
            player.PlayerGetInOutVehicleEvent -= PlayerGetInOutVehicleHandler;
        }
    }
    /// <summary>
    /// Coroutines cannot start on an inactive object, so SetCoroutine is given activeInHierarchy
    /// and the stored enumerator is continued here instead. Only one of the two is continued, and
    /// the walk-in takes priority.
    /// </summary>
    private void OnEnable()
    {
        if (ComeToEnterPositionEnumerator != null)
        {
            ComeToEnterPositionCoroutineSetuper.Continue();
        }
        else if (ExitPositionEnumerator != null)
        {
            ExitPositionCoroutineSetuper.Continue();
        }
    }
    #endregion Unity
    #region Custom
    /// <summary>
    /// Clears the place's validation state and turns the animator off. If the place carries a
    /// PetSkinHelper metaring, it is passed to the pet's skin helper.
    /// </summary>
    private void EndJumpToCar(VehiclePlace vehiclePlace)
    {
        vehiclePlace.ResetValidate();
        PetSkinHelper petSkinHelper = vehiclePlace.GetMetaring<PetSkinHelper>();
        petEntity.animatorController.enabled = false;
        if (petSkinHelper != null)
        {
            petEntity.petSkinHelper.SetMetaring(petSkinHelper, 2);
        }
    }
    /// <summary>
    /// Undoes seating: releases the place, unparents the pet, restores the default metaring,
    /// colliders, physics and navigation. It then follows the owner at a distance set by the
    /// owner's largest collider radius, so petEntity.Owner must be set.
    /// </summary>
    private void EndJumpFromCar(VehiclePlace vehiclePlace)
    {
        LeavePlace();
        petEntity.transform.SetParent(null);
        petEntity.petSkinHelper.SetDefaultMetaring();
        petEntity.colliderManager.OnColliders();
        petEntity.rigidbody.isKinematic = false;
        petEntity.navigateAgent.enabled = true;
        petEntity.navigateAgent.IgnoreDynamiceObstacle = false;
        petEntity.navigateAgent.FollowTarget(petEntity.Owner.transform, ColliderUtility.GetMaxColliderRadius(petEntity.Owner));
        vehiclePlace.ResetValidate();
    }
    /// <summary>
    /// Moves the vehicle-event subscription from the previous player to the new owner. An owner
    /// that is not a Player leaves the pet with no subscription, so events from the earlier player
    /// no longer reach it.
    /// </summary>
    private void SwitchOwnerHandler(PetEntity entity, HitEntity old, HitEntity current)
    {
        if (entity != this.petEntity)
        {
            return;
        }
        if (player != null)
        {
            player.PlayerGetInOutVehicleEvent -= PlayerGetInOutVehicleHandler;
        }
        if (current is Player)
        {
            player = current as Player;
            player.PlayerGetInOutVehicleEvent += PlayerGetInOutVehicleHandler;
        }
        else
        {
            player = null;
        }
    }
    private void PlayerGetInOutVehicleHandler(DrivableVehicle vehicle, bool isIn)
    {
        // Vehicles without a PlacementHost among their children are ignored in both directions.
        PlacementHost placementHost = vehicle.GetComponentInChildren<PlacementHost>();
        if (placementHost != null)
        {
            if (isIn)
            {
                petEntity.hitEntity.IsAggression = false;
                // If no free place exists, no walk-in starts and the pet stays outside.
                enterVehiclePlace = placementHost.GetFreePlace<VehiclePlace>();
                if (enterVehiclePlace != null)
                {
                    ComeToEnterPositionEnumerator = new EnumeratorCreater(() => { return ComeToEnterPositionFunction(vehicle, enterVehiclePlace); });
                    ComeToEnterPositionCoroutineSetuper.SetCoroutine(ComeToEnterPositionEnumerator, this.gameObject.activeInHierarchy);
                }
            }
            else
            {
                petEntity.hitEntity.IsAggression = true;
                // A walk-in that has not finished is stopped, and the pet follows its owner again.
                if (ComeToEnterPositionEnumerator != null)
                {
                    // A walk to the seat still under way is stopped, and the pet follows its owner
                    // again.
                    ComeToEnterPositionCoroutineSetuper.Reset();
                    RemoveObstacle();
                    petEntity.navigateAgent.IgnoreDynamiceObstacle = false;
                    petEntity.navigateAgent.FollowTarget(petEntity.Owner.transform, ColliderUtility.GetMaxColliderRadius(petEntity.Owner));
                }
                // In deep water the walk-out sequence is skipped: the pet is placed on the navmesh
                // at the seat's exit point and released at once. With no seat taken it stayed out.
                if (vehicle.DeepInWater && enterVehiclePlace != null)
                {
                    petEntity.navigateAgent.OnNavMesh(enterVehiclePlace.ExitPosition.position);
                    petEntity.animatorController.enabled = true;
                    EndJumpFromCar(enterVehiclePlace);
                    enterVehiclePlace = null;
                    return;
                }
                if (ComeToEnterPositionEnumerator != null)
                {
                    // Marks the walk-in as finished so OnEnable does not continue it. The exit
                    // coroutine works from DesiredPlace, not from enterVehiclePlace.
                    ComeToEnterPositionEnumerator = null;
                }
                enterVehiclePlace = null;
                ExitPositionEnumerator = new EnumeratorCreater(() => { return ExitPositionFunction(vehicle); });
                ExitPositionCoroutineSetuper.SetCoroutine(ExitPositionEnumerator, this.gameObject.activeInHierarchy);
            }
        }
    }
    /// <summary>
    /// Follows the enter point to within 0.5, stops, then turns toward the seat. Afterward it
    /// measures the flat distance to the enter point and repeats the whole cycle while that
    /// distance exceeds RadiusFollow. A place without an enter point goes straight to the forced
    /// snap.
    /// </summary>
    private IEnumerator ComeToEnterPositionFunction(DrivableVehicle vehicle, VehiclePlace place)
    {
        float enterTime = Time.time + maxEnterTime;
        bool force = false;
        if (place.EnterPosition != null)
        {
            float distanceToEnterPosition = 0;
            // For the walk, the vehicle is added as a carving obstacle and the pet's agent ignores
            // dynamic obstacles; both are reverted afterward.
            AddObstacle(vehicle);
            petEntity.navigateAgent.IgnoreDynamiceObstacle = true;
            do
            {
                petEntity.navigateAgent.FollowTarget(place.EnterPosition, 0.5f);
                while (!petEntity.navigateAgent.HasReachedDestination && !force)
                {
                    yield return new WaitForFixedUpdate();
                    // Forcing needs both the deadline to have passed and the pet to be outside the
                    // viewport, so while the pet stays on screen it keeps walking past the five
                    // seconds.
                    force = Time.time > enterTime && !PointVisible(petEntity.transform.position);
                }
                petEntity.navigateAgent.Stop();
                if (force)
                {
                    break;
                }
                petEntity.navigateAgent.RotationToTarget(place.Position);
                float rotationAngle;
                do
                {
                    yield return new WaitForFixedUpdate();
                    Vector3 pointDiraction = place.Position.position - petEntity.navigateAgent.transform.position;
                    pointDiraction.y = 0;
                    Vector3 forward = petEntity.navigateAgent.transform.forward;
                    forward.y = 0;
                    // Vector3.Angle gives 0 to 180 degrees, and the y of the cross product
                    // supplies the sign, so a seat directly to one side yields +90 or -90.
                    rotationAngle = Vector3.Angle(pointDiraction, forward) * Mathf.Sign(Vector3.Cross(pointDiraction, forward).y);
                    force = Time.time > enterTime && !PointVisible(petEntity.transform.position);
                }
                while (Mathf.Abs(rotationAngle) > petEntity.navigateAgent.AngularSpeed / 2 && !force);
                if (force)
                {
                    break;
                }
                yield return new WaitForFixedUpdate();
                Vector3 petPosition = petEntity.navigateAgent.transform.position;
                // Heights are dropped so only the horizontal distance is compared.
                petPosition.y = 0;
                Vector3 enterPosition = place.EnterPosition.position;
                enterPosition.y = 0;
                distanceToEnterPosition = Vector3.Distance(petPosition, enterPosition);
            }
            while (distanceToEnterPosition > petEntity.navigateAgent.RadiusFollow);
            RemoveObstacle();
        }
        else
        {
            force = true;
        }
        petEntity.navigateAgent.IgnoreDynamiceObstacle = false;
        // A normal arrival goes through ArrivePlace. A forced one places, parents and seats the
        // pet at once, with no jump animation.
        if (!force)
        {
            ArrivePlace(place);
        }
        else
        {
            DesiredPlace = place;
            petEntity.colliderManager.OffColliders();
            petEntity.rigidbody.isKinematic = true;
            petEntity.navigateAgent.enabled = false;
            petEntity.animatorController.enabled = false;
            transform.position = place.Position.position;
            petEntity.transform.SetParent(place.transform);
            EndJumpToCar(place);
        }
        // Cleared so that OnEnable does not restart the walk-in and the exit branch sees no
        // walk-in running.
        ComeToEnterPositionEnumerator = null;
        ComeToEnterPositionCoroutineSetuper.Reset();
    }
    /// <summary>
    /// If this pet is the guest of DesiredPlace, it leaves at once when the place is valid.
    /// Otherwise validation is started unless already running, and the coroutine waits. If
    /// validation ends without a valid place, the pet stays seated and the enumerator is cleared.
    /// Without a held place, LeaveVehicle runs directly and does nothing unless the place is a
    /// VehiclePlace.
    /// </summary>
    private IEnumerator ExitPositionFunction(DrivableVehicle vehicle)
    {
        if (DesiredPlace != null && DesiredPlace.Guest == this)
        {
            if (DesiredPlace.IsValidate)
            {
                yield return LeaveVehicle(vehicle, DesiredPlace);
                yield break;
            }
            if (!DesiredPlace.IsValidating)
            {
                Validate(DesiredPlace);
            }
            while (DesiredPlace.IsValidating && !DesiredPlace.IsValidate)
            {
                yield return new WaitForFixedUpdate();
            }
            if (DesiredPlace.IsValidate)
            {
                yield return LeaveVehicle(vehicle, DesiredPlace);
                yield break;
            }
        }
        else
        {
            yield return LeaveVehicle(vehicle, DesiredPlace);
            yield break;
        }
        ExitPositionEnumerator = null;
        ExitPositionCoroutineSetuper.Reset();
    }
    /// <summary>
    /// The animated path runs only when the place uses animation interaction and the pet is
    /// parented to it. Otherwise the pet is moved to the exit point if it is still parented there,
    /// then released.
    /// </summary>
    private IEnumerator LeaveVehicle(DrivableVehicle vehicle, HostPlace place)
    {
        VehiclePlace vehiclePlace = place as VehiclePlace;
        if (vehiclePlace != null)
        {
            if (vehiclePlace.IsAnimationInteraction && petEntity.transform.parent == vehiclePlace.transform)
            {
                // The root is turned to face along the metaring's up axis. The skin model's local
                // pose and the metaring's world pose are restored afterward, so only the root
                // changes.
                Vector3 ModelPosition = petEntity.petSkinHelper.transform.localPosition;
                Quaternion ModelRotation = petEntity.petSkinHelper.transform.localRotation;
                Vector3 MetaringPosition = petEntity.petSkinHelper.Metaring.position;
                Quaternion MetaringRotation = petEntity.petSkinHelper.Metaring.rotation;
                petEntity.transform.forward = petEntity.petSkinHelper.Metaring.up;
                if (petEntity.transform != petEntity.petSkinHelper.transform)
                {
                    petEntity.petSkinHelper.transform.localPosition = ModelPosition;
                    petEntity.petSkinHelper.transform.localRotation = ModelRotation;
                }
                petEntity.petSkinHelper.Metaring.position = MetaringPosition;
                petEntity.petSkinHelper.Metaring.rotation = MetaringRotation;
                yield return null;
                Vector3 pointDiraction = vehiclePlace.ExitPosition.position - petEntity.transform.position;
                pointDiraction.y = 0;
                Vector3 forward = petEntity.transform.forward;
                forward.y = 0;
                float rotationAngle = Vector3.Angle(pointDiraction, forward) * Mathf.Sign(Vector3.Cross(pointDiraction, forward).y);
                do
                {
                    // Each step turns by 4 × AngularSpeed × fixedDeltaTime, capped at the
                    // remaining angle so it never overshoots. With AngularSpeed 120 and
                    // fixedDeltaTime 0.02 this is 9.6 degrees, and with 5 degrees left it turns
                    // exactly 5. Negating the signed angle turns the pet toward the exit.
                    float realRotation = 4 * petEntity.navigateAgent.AngularSpeed * Time.fixedDeltaTime;
                    if (realRotation > Mathf.Abs(rotationAngle))
                        realRotation = -rotationAngle;
                    else
                        realRotation = -realRotation * Mathf.Sign(rotationAngle);
                    petEntity.transform.Rotate(0, realRotation, 0);
                    yield return new WaitForFixedUpdate();
                    pointDiraction = vehiclePlace.ExitPosition.position - petEntity.transform.position;
                    pointDiraction.y = 0;
                    forward = petEntity.transform.forward;
                    forward.y = 0;
                    rotationAngle = Vector3.Angle(pointDiraction, forward) * Mathf.Sign(Vector3.Cross(pointDiraction, forward).y);
                }
                while (Mathf.Abs(rotationAngle) > petEntity.navigateAgent.AngularSpeed * Time.fixedDeltaTime);
                petEntity.animatorController.enabled = true;
                petEntity.animatorController.Jump(vehiclePlace.ExitPosition, () =>
                {
                    EndJumpFromCar(vehiclePlace);
                });
            }
            else
            {
                if (petEntity.transform.parent == vehiclePlace.transform)
                {
                    petEntity.transform.position = vehiclePlace.ExitPosition.position;
                }
                petEntity.animatorController.enabled = true;
                EndJumpFromCar(vehiclePlace);
            }
        }
    }
    /// <summary>
    /// Keeps at most one obstacle. Its box is sized from the vehicle's source collider, and it
    /// carves the navmesh even while the vehicle moves. Returns whether one was added.
    /// </summary>
    private bool AddObstacle(DrivableVehicle drivableVehicle)
    {
        if (obstacle != null)
        {
            return false;
        }

        obstacle = drivableVehicle.controller.VehicleSpecific.gameObject.AddComponent<NavMeshObstacle>();
        BoxCollider collider = drivableVehicle.GetVehicleSource().SourceCollider;
        obstacle.size = collider.size;
        obstacle.center = collider.center;
        obstacle.carving = true;
        obstacle.carveOnlyStationary = false;
        return true;
    }
    private void RemoveObstacle()
    {
        if (obstacle != null)
        {
            Destroy(obstacle);
        }
    }
    private bool PointVisible(Vector3 point)
    {
        // A point counts as visible only in front of the camera (z > 0) and strictly inside the 0
        // to 1 viewport range on both axes; points on the edges count as unseen.
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(point);
        return screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;
    }
    #endregion Custom
}
