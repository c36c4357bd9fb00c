/*
 * Xunit tests that drive a scene frame by frame to check how a tamed pet follows its owner into a
 * vehicle seat and back out, plus the coroutine, pool and ragdoll helpers this relies on. Each
 * test builds its own scene with Fresh.Scene and makes the wild pet the player's with Tamed. It
 * then calls GetInOutVehicle and advances with Step or StepUntil, asserting on the pet's parent,
 * position, seat Guest and enabled components. Flat and Yaw ignore height, so jump arcs don't skew
 * distance or facing checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Character.CharacterController;
using PetSystem;
using PlacementSystem.Instances;
using UnityEngine;
using Xunit;

public class RideTests
{
    /// <summary>
    /// Sets the owner, then runs 10 steps before the test begins; the returned pet is the scene's
    /// WildPet itself.
    /// </summary>
    private static PetEntity Tamed(PetScene s)
    {
        s.WildPet.Owner = s.Player;
        s.Step(10);
        return s.WildPet;
    }

    private static float Flat(Vector3 a, Vector3 b)
    {
        // Vector3 is a struct, so this zeroes only the local copies; (0,2,0) to (3,0,4) gives 5.
        a.y = b.y = 0;
        return Vector3.Distance(a, b);
    }

    private static float Yaw(Transform t, Vector3 to)
    {
        // The angle between the flattened forward and the direction to the target: 0 means facing
        // it, 180 facing away.
        Vector3 f = t.forward, d = to - t.position;
        f.y = d.y = 0;
        return Vector3.Angle(f, d);
    }

    // Walks to the enter point, jumps into the seat in its pose, turns to the exit, jumps out, follows and defends again.
    [Fact]
    public void PetRidesInTheSeatAndGetsOut()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tamed(s);
        Transform spine = pet.petSkinHelper.Metaring.Find("Spine");
        s.Player.GetInOutVehicle(s.Vehicle, true);
        Assert.False(pet.hitEntity.IsAggression);
        bool walked = false;
        float top = 0;
        // StepUntil is expected to return true once the condition holds within 1000 steps;
        // meanwhile the lambda records peak height and whether the pet came within 0.5 of the
        // enter point while still unparented.
        Assert.True(s.StepUntil(() =>
        {
            top = Mathf.Max(top, pet.transform.position.y);
            walked |= pet.transform.parent == null && Flat(pet.transform.position, s.Seat.EnterPosition.position) <= 0.5f;
            return pet.transform.parent == s.Seat.transform && !pet.animatorController.enabled;
        }, 1000));
        // A peak above 1.2 shows a jump on the way in, not a slide.
        Assert.True(walked && top > 1.2f);
        Assert.Same(pet.GetComponent<PetHostedObject>(), s.Seat.Guest);
        // Unity's == on Vector3 and Quaternion compares within a small tolerance, not bit for bit.
        Assert.True(pet.transform.position == s.Seat.Position.position);
        Assert.True(spine.localRotation == Quaternion.Euler(60, 0, 0));
        // turn starts at 180 so the check fails if no frame with the pet still seated is ever
        // sampled.
        float turn = 180, top2 = 0;
        s.Player.GetInOutVehicle(s.Vehicle, false);
        Assert.True(s.StepUntil(() =>
        {
            if (pet.transform.parent != null)
            {
                top2 = Mathf.Max(top2, pet.transform.position.y);
                // Overwritten every seated frame, so it holds the facing from the last frame
                // before the pet leaves the seat.
                turn = Yaw(pet.transform, s.Seat.ExitPosition.position);
            }
            return pet.transform.parent == null && pet.navigateAgent.enabled;
        }, 1000));
        Assert.True(turn < 10 && top2 > 1.2f);
        Assert.True(pet.transform.position == s.Seat.ExitPosition.position);
        Assert.Null(s.Seat.Guest);
        Assert.True(spine.localRotation == Quaternion.identity);
        float far = Vector3.Distance(pet.transform.position, s.Player.transform.position);
        s.Step(50);
        // Following must close more than 1 unit of distance over 50 steps.
        Assert.True(Vector3.Distance(pet.transform.position, s.Player.transform.position) < far - 1);
        // The enemy strikes the player, and the pet should take it as its aggression target, so
        // defence works again after the ride.
        s.Player.OnHit(DamageType.MeleeHit, s.Enemy, 1, Vector3.zero, Vector3.zero);
        Assert.Same(s.Enemy, pet.hitEntity.AggresionTarget);
    }

    // Placed at once: a seat with no enter point on the way in; deep water on the way out.
    [Fact]
    public void NoEnterPointAndDeepWaterPlaceAtOnce()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tamed(s);
        // PetScene.Set writes a private field by name; with no enter point the pet is parented
        // within this call.
        PetScene.Set(s.Seat, "_enterPosition", null);
        s.Player.GetInOutVehicle(s.Vehicle, true);
        Assert.Same(s.Seat.transform, pet.transform.parent);
        Assert.True(pet.transform.position == s.Seat.Position.position);
        // With the vehicle deep in water, leaving places the pet at the exit point with its agent
        // on, all in one call.
        s.Vehicle.DeepInWater = true;
        s.Player.GetInOutVehicle(s.Vehicle, false);
        Assert.Null(pet.transform.parent);
        Assert.True(pet.transform.position == s.Seat.ExitPosition.position);
        Assert.True(pet.navigateAgent.enabled);
        Assert.Null(s.Seat.Guest);
    }

    // A blocked walk is cut short after 5 s, but only once the pet is out of view.
    [Fact]
    public void BlockedWalkPlacedAfterFiveSecondsUnseen()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tamed(s);
        GameObject wall = new GameObject("Wall");
        // A thin wall 4 high and 20 long, one unit on the pet's -x side.
        wall.transform.position = pet.transform.position + new Vector3(-1, 0, 0);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 4, 20);
        // seen keeps the camera's starting rotation; away looks along -z.
        Quaternion seen = s.Camera.transform.rotation, away = Quaternion.LookRotation(new Vector3(0, 0, -1));
        s.Camera.transform.rotation = away;
        s.Player.GetInOutVehicle(s.Vehicle, true);
        // Still outside after 240 unseen steps, and after 60 more in view.
        s.Step(240);
        Assert.Null(pet.transform.parent);
        s.Camera.transform.rotation = seen;
        s.Step(60);
        Assert.Null(pet.transform.parent);
        s.Camera.transform.rotation = away;
        // Time spent in view still counts: two steps after looking away, the pet is placed.
        s.Step(2);
        Assert.Same(s.Seat.transform, pet.transform.parent);
        Assert.True(pet.transform.position == s.Seat.Position.position);
    }

    // No free seat: stays out; a seat taken by another guest during the walk is refused on validation.
    [Fact]
    public void SeatHeldByAnotherGuestIsRefused()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tamed(s);
        HostedObject other = new GameObject("Other").AddComponent<HostedObject>();
        // With the seat taken before entry, the pet never walks to it and stays more than 2 from
        // the enter point.
        s.Seat.Guest = other;
        s.Player.GetInOutVehicle(s.Vehicle, true);
        s.Step(300);
        Assert.False(pet.hitEntity.IsAggression);
        Assert.True(Flat(pet.transform.position, s.Seat.EnterPosition.position) > 2);
        // Deep-water exit ends the first attempt; the seat is freed for the next entry and taken
        // again during the walk, so validation must refuse it and clear DesiredPlace.
        s.Vehicle.DeepInWater = true;
        s.Player.GetInOutVehicle(s.Vehicle, false);
        s.Seat.Guest = null;
        s.Player.GetInOutVehicle(s.Vehicle, true);
        s.Seat.Guest = other;
        s.Step(300);
        Assert.Null(pet.transform.parent);
        Assert.Null(pet.GetComponent<PetHostedObject>().DesiredPlace);
        Assert.Same(other, s.Seat.Guest);
    }

    // The owner out before the pet is seated, on land or in deep water: the walk stops (even unseen after 5 s) and the pet follows.
    [Fact]
    public void OwnerOutStopsTheWalkToTheSeat()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tamed(s);
        // Facing away, so an unseen placement would happen if the walk did not stop.
        s.Camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        // Land first, then deep water, with the same pet and scene.
        foreach (bool deep in new[] { false, true })
        {
            s.Player.GetInOutVehicle(s.Vehicle, true);
            s.Step(20);
            s.Vehicle.DeepInWater = deep;
            s.Player.GetInOutVehicle(s.Vehicle, false);
            s.Step(300);
            Assert.True(pet.transform.parent == null && s.Seat.Guest == null);
            Assert.True(Flat(pet.transform.position, s.Player.transform.position) < 2);
        }
    }

    // Disabled during the walk to the seat and enabled again, the pet carries on into the seat.
    [Fact]
    public void DisabledHalfWayCarriesOn()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tamed(s);
        s.Player.GetInOutVehicle(s.Vehicle, true);
        s.Step(20);
        // Deactivating the GameObject stops coroutines on its behaviours, so the walk must be
        // resumed on reactivation.
        pet.gameObject.SetActive(false);
        s.Step(50);
        pet.gameObject.SetActive(true);
        Assert.True(s.StepUntil(() => pet.transform.parent == s.Seat.transform && !pet.animatorController.enabled, 1000));
    }

    // Continue resumes the kept enumerator inside its nested one, not from the start.
    [Fact]
    public void CoroutineSetuperResumesTheSameEnumerator()
    {
        var s = Fresh.Scene();
        var log = new List<int>();
        // Logs 0, 1, 2 and so on, one value per resume, forever.
        IEnumerator Count()
        {
            for (int i = 0; ; i++)
            {
                log.Add(i);
                yield return null;
            }
        }
        IEnumerator Outer()
        {
            // Yielding an enumerator nests it, so -1 is never logged.
            yield return Count();
            log.Add(-1);
        }
        // Runs on s.Pool, so deactivating the pool stops the coroutine.
        var setuper = new CoroutineSetuper(s.Pool);
        setuper.SetCoroutine(new EnumeratorCreater(Outer), true);
        s.Step(2);
        s.Pool.gameObject.SetActive(false);
        s.Step(2);
        s.Pool.gameObject.SetActive(true);
        setuper.Continue();
        // The expected trace: 0 at start, 1 and 2 over the two steps, nothing while inactive, 3
        // when Continue resumes; a restart would log 0 again.
        Assert.Equal(new[] { 0, 1, 2, 3 }, log);
    }

    // A returned copy is handed out again, active; a destroyed one is skipped.
    [Fact]
    public void PoolHandsReturnedCopyOutAgain()
    {
        var s = Fresh.Scene();
        GameObject a = s.Pool.GetFromPool(s.PetPrefab.gameObject);
        s.Pool.ReturnToPool(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, s.Pool.GetFromPool(s.PetPrefab).gameObject);
        Assert.True(a.activeSelf);
        s.Pool.ReturnToPool(a);
        // Returned and then destroyed, the pooled copy must be skipped; Unity's != null is false
        // for destroyed objects.
        Object.DestroyImmediate(a);
        GameObject b = s.Pool.GetFromPool(s.PetPrefab.gameObject);
        Assert.True(b != null && b.activeSelf);
    }

    // The context-menu method fits a capsule along the parent's longest local axis, either way, and adds a rigidbody.
    [Fact]
    public void ConnectCapsuleFitsCapsuleToChild()
    {
        var s = Fresh.Scene();
        GameObject parent = new GameObject("Thigh"), child = new GameObject("Shin");
        // The parent is turned 90 degrees, so the fit must use local axes, not world ones.
        parent.transform.rotation = Quaternion.Euler(0, 90, 0);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = new Vector3(0.1f, -0.2f, 0.5f);
        RagdollCreater tool = parent.AddComponent<RagdollCreater>();
        PetScene.Set(tool, "parrent", parent.transform);
        PetScene.Set(tool, "child", child.transform);
        // The context-menu method is non-public, found by its menu name and called through
        // reflection.
        MethodInfo menu = typeof(RagdollCreater).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == "Connect Capsule Method");
        menu.Invoke(tool, null);
        // Called twice; the Single checks below expect one collider and one rigidbody, not
        // duplicates.
        menu.Invoke(tool, null);
        CapsuleCollider capsule = parent.GetComponentsInChildren<CapsuleCollider>().Single();
        // Child at (0.1,-0.2,0.5): z is largest, so direction 2, height 0.5 and center halfway at
        // (0,0,0.25).
        Assert.Equal(2, capsule.direction);
        Assert.Equal(0.5f, capsule.height, 4);
        Assert.Equal(0.1f, capsule.radius, 4);
        Assert.True(capsule.center == new Vector3(0, 0, 0.25f));
        Assert.Single(parent.GetComponentsInChildren<Rigidbody>());
        // Now y dominates and is negative: direction 1, height 0.6, center (0,-0.3,0).
        child.transform.localPosition = new Vector3(0.1f, -0.6f, 0.2f);
        menu.Invoke(tool, null);
        Assert.True(capsule.direction == 1 && capsule.center == new Vector3(0, -0.3f, 0));
        Assert.Equal(0.6f, capsule.height, 4);
    }
}
