/*
 * Sits on a character and swaps it for a pooled Ragdoll when hit hard or on demand, then takes the
 * character back when the ragdoll returns its model. Raplace hides this object, configures the
 * ragdoll and calls Replace. The ragdoll's OnReturnModel event leads to ReturnModelHandler, which
 * moves this object to follow the model, pools the ragdoll and reactivates. StartDestroyed instead
 * despawns the character after a delay, once the ragdoll is off screen.
 */
using Game.GlobalComponent;
using SpawnSystem;
using UnityEngine;
using PetSystem;
using System.Collections;
using Game.Character.CharacterController;

public class RagdollHelper : MonoBehaviour
{
    [SerializeField] private SpawnObject spawnObject;

    public Transform Model;

    public Game.Character.CharacterController.HitEntity hitEntity;

    public RagdollOptions Options;

    public float ImpulseThreshold = 10.0f;

    public delegate void RagdollHelperHandler(RagdollHelper ragdollHelper);

    public event RagdollHelperHandler OnRaplace;

    /// <summary>
    /// Non-null only while a ragdoll stands in for the character; Raplace starts no new one while
    /// it is set.
    /// </summary>
    private Ragdoll _currentRagdoll;

    public Ragdoll CurrentRagdoll
    {
        get => _currentRagdoll;
    }

    public PetSkinHelper SkinHelper;

    /// <summary>
    /// The model's offset from this object and its local rotation, recorded in Raplace and restored
    /// in ReturnModelHandler.
    /// </summary>
    private Vector3 ModelPositionOffset;
    private Quaternion ModelRotationOffset;

    /// <summary>
    /// Сбросить рагдолл из за колизии
    /// </summary>
    /// <param name="collision"></param>
    public void CollisionProcessing(Collision collision)
    {
        // Only speed along the first contact normal counts, so grazing hits do not trigger;
        // relative velocity (0, -12, 3) with normal (0, 1, 0) gives 12, above the default of 10.
        // At least one contact is needed.
        var relativeVelocity = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
        float velocityImpulse = Mathf.Abs(relativeVelocity);
        if (velocityImpulse > ImpulseThreshold)
        {
            Raplace(DamageType.Collision);
        }
    }

    /// <summary>
    /// Уничтожить
    /// </summary>
    /// <param name="time"></param>
    public void StartDestroyed(float time = 5.0f)
    {
        // Coroutines need an active host, and this object is inactive while ragdolled, so the
        // delay runs on whichever of spawnObject or the ragdoll is active, with Invoke as the last
        // resort.
        if (spawnObject.gameObject.activeInHierarchy)
            spawnObject.StartCoroutine(DestroyFunction(time));
        else if (_currentRagdoll != null && _currentRagdoll.gameObject.activeInHierarchy)
            _currentRagdoll.StartCoroutine(DestroyFunction(time));
        else Invoke("DestroyInvoke", time);
    }

    /// <summary>
    /// Сбросить рагдолл
    /// </summary>
    /// <param name="damageType"></param>
    /// <param name="CanWakeUp"></param>
    /// <param name="wakeUpTime"></param>
    public void Raplace(DamageType damageType, bool CanWakeUp = true, float wakeUpTime = -1)
    {
        if (_currentRagdoll == null)
        {
            try
            {
                // Hidden first so the character and ragdoll never show together.
                gameObject.SetActive(false);

                _currentRagdoll = PoolManager.Instance.GetFromPool<Ragdoll>(Options.GetRagdoll(damageType));

                ModelPositionOffset = Model.position - transform.position;
                ModelRotationOffset = Model.localRotation;

                if (CanWakeUp)
                {
                    // Zero or negative means the default here.
                    if (wakeUpTime <= 0)
                    {
                        _currentRagdoll.SetDefaultWakeUpTimer();
                    }
                    else
                    {
                        _currentRagdoll.SetWakeUpTimer(wakeUpTime);
                    }
                }
                _currentRagdoll.CanWakeUp = CanWakeUp;
                _currentRagdoll.SetHitEntity(hitEntity);
                _currentRagdoll.Model = Model;
                _currentRagdoll.OnReturnModel += ReturnModelHandler;
                _currentRagdoll.Replace();
                if (SkinHelper != null)
                {
                    _currentRagdoll.SetSkin(SkinHelper);
                }
            }
            catch
            {
                // The character is shown again, the ragdoll goes back to the pool, and the caller
                // hears of the failure.
                if (_currentRagdoll != null)
                {
                    PoolManager.Instance.ReturnToPool(_currentRagdoll);
                    _currentRagdoll = null;
                }
                gameObject.SetActive(true);
                throw;
            }
        }
        // Raised even when a ragdoll was already active.
        if (OnRaplace != null)
        {
            OnRaplace(this);
        }
    }

    private void ReturnModelHandler(Ragdoll ragdoll)
    {
        // Events from other ragdolls are ignored.
        if (ragdoll == _currentRagdoll)
        {
            ragdoll.OnReturnModel -= ReturnModelHandler;
            Vector3 pos = Model.position;
            // The model's world position is saved and written back so only this object moves, to
            // where the model now lies minus the recorded offset.
            transform.position = Model.position - ModelPositionOffset;
            Model.position = pos;
            Model.localRotation = ModelRotationOffset;

            PoolManager.Instance.ReturnToPool(_currentRagdoll);
            _currentRagdoll = null;

            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Waits the delay, then every frame while the ragdoll's root bone is on screen, so the despawn
    /// happens out of view.
    /// </summary>
    private IEnumerator DestroyFunction(float time = 5.0f)
    {
        yield return new WaitForSeconds(time);
        while (_currentRagdoll != null && PointVisible(_currentRagdoll.RootBone.transform.position))
        {
            yield return null;
        }
        DestroyInvoke();
    }

    /// <summary>
    /// ReturnModel raises OnReturnModel, whose handler pools the ragdoll and clears the field, so
    /// the second check only catches a ragdoll whose handler did not run.
    /// </summary>
    private void DestroyInvoke()
    {
        if (_currentRagdoll != null)
        {
            _currentRagdoll.ReturnModel();
        }
        spawnObject.Despawn();
        if (_currentRagdoll != null)
        {
            PoolManager.Instance.ReturnToPool(_currentRagdoll);
            _currentRagdoll = null;
        }
    }

    /// <summary>
    /// True when the point is in front of the main camera and strictly inside its viewport.
    /// </summary>
    private bool PointVisible(Vector3 point)
    {
        Vector3 vec = Camera.main.WorldToViewportPoint(point);
        return vec.z > 0 && vec.x > 0 && vec.x < 1 && vec.y > 0 && vec.y < 1;
    }
}
