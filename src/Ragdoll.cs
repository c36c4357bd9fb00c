/*
 * Stands in for a character's model with a physics skeleton and later hands the pose back. Setting
 * Model pairs each model transform with the same-named bone here. Replace copies the model's pose
 * onto those bones, hides the model and lets the rigidbodies fall. ReturnModel copies the bones'
 * pose back, shows the model, deactivates this object and raises OnReturnModel. In between, a
 * coroutine waits WakeUpTime, makes the bodies kinematic, starts a get-up animation and fades into
 * it in LateUpdate, then returns the model once isIdle is set. Model must be set before Replace.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Enemy;
using PetSystem;
using UnityEngine;
using Game.Character.CharacterController;

public class Ragdoll : MonoBehaviour
{
    private bool _replaceStatus = false;
    private Transform _model;
    /// <summary>
    /// Filled in Awake with every Rigidbody under this object; Replace and the wake-up code switch
    /// all of them between dynamic and kinematic together.
    /// </summary>
    private IList<Rigidbody> rigidbodies;
    /// <summary>
    /// Handle of the running wake-up coroutine; null means none runs, which lets Replace and
    /// CanWakeUp avoid starting a second one.
    /// </summary>
    private Coroutine WakeUpCoroutine = null;
    [SerializeField] private float defaultWakeUpTime = 5f;
    private bool _canWakeUp = true;
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private PetSkinHelper skinHelper;

    /// <summary>
    /// Negative means unset, so the first read of WakeUpTime falls back to defaultWakeUpTime.
    /// </summary>
    private float _wakeUpTime = -1;
    [SerializeField] private Transform BalanceAnchor;
    private Vector3 deltaPos;
    Quaternion deltaRotation;

    Vector3 localPos;
    Quaternion localRot;
    /// <summary>
    /// Cleared by Replace; the wake-up coroutines poll it each physics step and return the model
    /// only once it is true.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    bool isIdle;

    private const string LeftUpKey = "LeftUp";
    private const string RightUpKey = "RightUp";

    int LeftUpHash = 0;
    int RightUpHash = 0;


    /// <summary>
    /// Model-to-ragdoll transform pairs built by FindPair; rebuilt whenever Model changes and
    /// walked by Replace, ReturnModel and WakeUpFunction.
    /// </summary>
    IList<RagdollPair> pairs = new List<RagdollPair>();

    IList<BodyPartDamageReciever> damageRecievers = new List<BodyPartDamageReciever>();


    public event RagdollHandler OnReturnModel;

    /// <summary>
    /// A negative value, on read or on write, becomes defaultWakeUpTime, so with the default of 5
    /// setting -1 stores 5; zero is kept as no delay.
    /// </summary>
    public float WakeUpTime
    {
        get
        {
            if (_wakeUpTime < 0)
            {
                _wakeUpTime = defaultWakeUpTime;
            }
            return _wakeUpTime;
        }
        set
        {
            if (value < 0)
            {
                _wakeUpTime = defaultWakeUpTime;
            }
            else
            {
                _wakeUpTime = value;
            }
        }
    }

    [SerializeField]
    private Transform _rootBone;

    public Transform RootBone
    {
        get => _rootBone;
    }


    public bool ReplaceStatus
    {
        get => _replaceStatus;
        private set
        {
            _replaceStatus = value;
        }
    }


    /// <summary>
    /// Applies the given helper to this ragdoll's own helper through PutOn; does nothing when this
    /// ragdoll has none assigned.
    /// </summary>
    public void SetSkin(PetSkinHelper skinHelper)
    {
        if (this.skinHelper != null)
        {
            this.skinHelper.PutOn(skinHelper);
        }
    }

    public bool CanWakeUp
    {
        get => _canWakeUp;
        // Turning it on starts the delayed wake-up if none runs; turning it off does not stop a
        // wake-up already started.
        set
        {
            _canWakeUp = value;
            if (_canWakeUp)
            {
                if (WakeUpCoroutine == null)
                {
                    WakeUpCoroutine = StartCoroutine(WakeUpLongFunction());
                }
            }
        }
    }


    public Transform Model
    {
        get => _model;
        // Only a different transform rebuilds the pairs, so reassigning the same model keeps them.
        set
        {
            if (_model != value)
            {
                _model = value;
                UpdatePairs();
            }
        }
    }

    /// <summary>
    /// True when the anchor's right axis points downward in world space; WakeUpFunction uses it to
    /// pick which get-up animation flag to set.
    /// </summary>
    private bool BalanceOnRightSide
    {
        get => BalanceAnchor.right.y < 0;
    }

    /// <summary>
    /// Snapshot of one bone's local pose taken when getting up starts; it is the starting point of
    /// the blend in LateUpdate.
    /// </summary>
    private class BodyPart
    {
        public Transform Transform;
        public Vector3 StoredPosition;
        public Quaternion StoredRotation;
    }

    private Game.Enemy.RagdollState CurrentState = Game.Enemy.RagdollState.Ragdolled;
    private IList<BodyPart> ragdollParts = new List<BodyPart>();
    private float _blendTime = 0.1f;
    /// <summary>
    /// Time at which the blend into animation ends; WakeUpFunction sets it to now plus _blendTime.
    /// </summary>
    float _animationTime = -1f;

    /// <summary>
    /// Gives each rigidbody a BodyPartDamageReciever if it lacks one, so SetHitEntity reaches every
    /// body part.
    /// </summary>
    protected void Awake()
    {
        LeftUpHash = Animator.StringToHash(LeftUpKey);
        RightUpHash = Animator.StringToHash(RightUpKey);
        rigidbodies = GetComponentsInChildren<Rigidbody>();
        damageRecievers.Clear();
        foreach (var body in rigidbodies)
        {
            BodyPartDamageReciever damageReciever = body.GetComponent<BodyPartDamageReciever>();
            if (damageReciever == null)
            {
                damageReciever = body.gameObject.AddComponent<BodyPartDamageReciever>();
            }
            if (damageReciever != null)
            {
                damageRecievers.Add(damageReciever);
            }
        }
    }

    /// <summary>
    /// Each activation starts as a limp ragdoll: animator off and every rigidbody simulated.
    /// </summary>
    private void OnEnable()
    {
        animator.enabled = false;
        OnAllRigibodies();
        CurrentState = RagdollState.Ragdolled;
    }

    void LateUpdate()
    {
        if (CurrentState == RagdollState.BlendToAnim)
        {
            if (Time.time < _animationTime)
            {
                // t runs from 1 at the start of the blend to 0 at its end, and each frame the
                // animator's pose is pulled toward the snapshot by t, so the bones ease from the
                // ragdoll pose into the animation; with _blendTime 0.1 and 0.05 s left, t is 0.5.
                float t = Mathf.Clamp01((_animationTime - Time.time) / _blendTime);
                foreach (BodyPart b in ragdollParts)
                {
                    b.Transform.localPosition = Vector3.Lerp(b.Transform.localPosition, b.StoredPosition, t);
                    b.Transform.localRotation = Quaternion.Slerp(b.Transform.localRotation, b.StoredRotation, t);
                }
            }
            else
            {
                // From here the animator alone drives the bones.
                CurrentState = RagdollState.Animated;
            }
        }
    }
    private void UpdatePairs()
    {
        pairs.Clear();
        if (Model != null)
        {
            FindPair(Model, transform, ref pairs);
        }
    }

    /// <summary>
    /// Depth-first: pairs origin with ragdoll, then looks for a same-named direct child of ragdoll
    /// for each child of origin; a child with no match, and everything under it, stays unpaired.
    /// </summary>
    private static void FindPair(Transform origin, Transform ragdoll, ref IList<RagdollPair> RagdollPairs)
    {
        RagdollPairs.Add(new RagdollPair(origin, ragdoll));

        int count = origin.childCount;
        Transform child;
        Transform copyChild;
        for (int i = 0; i < count; ++i)
        {
            child = origin.GetChild(i);
            copyChild = ragdoll.Find(child.name);
            if (copyChild != null)
            {
                FindPair(child, copyChild, ref RagdollPairs);
            }
        }
    }


    /// <summary>
    /// Вернуть модель обратно
    /// </summary>
    public void ReturnModel()
    {
        // Pose flows from the ragdoll bones back to the model before the model is shown, so it
        // appears where the ragdoll lay.
        foreach (RagdollPair pair in pairs)
        {
            InvCopyTransformParam(pair);
        }

        // Deactivating stops this object's coroutines, so the wake-up coroutine ends here and its
        // handle is cleared for the next Replace.
        gameObject.SetActive(false);
        WakeUpCoroutine = null;
        Model.gameObject.SetActive(true);

        ReplaceStatus = false;
        if (OnReturnModel != null)
        {
            OnReturnModel(this);
        }
    }

    /// <summary>
    /// Ренгодиться
    /// </summary>
    public void Replace()
    {
        // The model's pose is copied onto the bones before the rigidbodies are released, so the
        // ragdoll starts exactly where the character stood.
        foreach (RagdollPair pair in pairs)
        {
            CopyTransformParam(pair);
        }

        Model.gameObject.SetActive(false);
        animator.enabled = false;
        isIdle = false;
        OnAllRigibodies();
        // Activated before StartCoroutine below, which needs an active object.
        gameObject.SetActive(true);

        ReplaceStatus = true;

        if (CanWakeUp)
        {
            if (WakeUpCoroutine == null)
            {
                WakeUpCoroutine = StartCoroutine(WakeUpLongFunction());
            }
        }
    }

    private void InvCopyTransformParam(RagdollPair pair)
    {
        CopyTransformParam(pair.Bone, pair.Origin);
    }

    private void CopyTransformParam(RagdollPair pair, bool layerModify = false)
    {
        CopyTransformParam(pair.Origin, pair.Bone, layerModify);
    }

    /// <summary>
    /// Copies world position and rotation but local scale; the layer is copied only when asked,
    /// which no caller in this class does.
    /// </summary>
    private void CopyTransformParam(Transform origin, Transform copy, bool layerModify = false)
    {
        copy.position = origin.position;
        copy.rotation = origin.rotation;
        copy.localScale = origin.localScale;
        if (layerModify)
        {
            copy.gameObject.layer = origin.gameObject.layer;
        }
    }

    private struct RagdollPair
    {
        public Transform Origin;
        public Transform Bone;

        public RagdollPair(Transform origin, Transform bone)
        {
            this.Origin = origin;
            this.Bone = bone;
        }
    }

    /// <summary>
    ///  Выключить все компоненты ragdoll
    /// </summary>
    private void OffAllRigibodies()
    {
        foreach (Rigidbody rb in rigidbodies)
        {
            rb.isKinematic = true;
        }
    }

    /// <summary>
    /// Включить все компоненты ragdoll
    /// </summary>
    private void OnAllRigibodies()
    {
        foreach (Rigidbody rb in rigidbodies)
        {
            rb.isKinematic = false;
        }
    }

    /// <summary>
    /// Moves this object to the root bone, keeping only its yaw so it stands upright, then puts the
    /// root bone back at its saved world pose, which the parent move shifted. The bones' local
    /// poses are snapshotted for the blend; after one physics step the bodies go kinematic, the
    /// animator starts, and LeftUp or RightUp is chosen by BalanceOnRightSide.
    /// </summary>
    private IEnumerator WakeUpFunction()
    {
        Vector3 position = _rootBone.position;
        Vector3 rotation = _rootBone.eulerAngles;

        transform.position = position;
        transform.eulerAngles = new Vector3(0, rotation.y, 0);
        _rootBone.position = position;
        _rootBone.eulerAngles = rotation;

        _animationTime = Time.time + _blendTime;
        localPos = _rootBone.localPosition;
        localRot = _rootBone.localRotation;

        ragdollParts.Clear();
        foreach (var p in pairs)
        {
            ragdollParts.Add(new BodyPart
            {
                Transform = p.Bone,
                StoredPosition = p.Bone.localPosition,
                StoredRotation = p.Bone.localRotation
            });
        }
        yield return new WaitForFixedUpdate();
        OffAllRigibodies();
        animator.enabled = true;
        CurrentState = RagdollState.BlendToAnim;

        if (BalanceOnRightSide)
        {

            animator.SetBool(RightUpHash, true);
            animator.SetBool(LeftUpHash, false);
        }
        else
        {

            animator.SetBool(RightUpHash, false);
            animator.SetBool(LeftUpHash, true);
        }
    }

    /// <summary>
    /// Waits WakeUpTime, gets up, waits for isIdle, then returns the model; ReturnModel already
    /// clears WakeUpCoroutine.
    /// </summary>
    private IEnumerator WakeUpLongFunction()
    {
        yield return new WaitForSeconds(WakeUpTime);
        yield return StartCoroutine(WakeUpFunction());
        while (!isIdle)
        {
            yield return new WaitForFixedUpdate();
        }
        ReturnModel();

        WakeUpCoroutine = null;
    }

    /// <summary>
    /// Same as WakeUpLongFunction without the initial delay; only WakeUp starts it.
    /// </summary>
    private IEnumerator WakeUpShortFunction()
    {
        yield return StartCoroutine(WakeUpFunction());
        while (!isIdle)
        {
            yield return new WaitForFixedUpdate();
        }
        ReturnModel();

        WakeUpCoroutine = null;
    }

    /// <summary>
    /// Установить таймер вывода из рагдолла
    /// </summary>
    /// <param name="time"></param>
    public void SetWakeUpTimer(float time)
    {
        WakeUpTime = time;
    }

    /// <summary>
    /// Установить таймер вывода из рагдолла по умолчанию
    /// </summary>
    public void SetDefaultWakeUpTimer()
    {
        WakeUpTime = defaultWakeUpTime;
    }

    /// <summary>
    /// Пробудить
    /// </summary>
    public void WakeUp()
    {
        // Stops any pending wake-up, including one still in its delay, so the ragdoll gets up at
        // once.
        if (WakeUpCoroutine != null)
        {
            StopCoroutine(WakeUpCoroutine);
        }
        WakeUpCoroutine = StartCoroutine(WakeUpShortFunction());
    }

    public delegate void RagdollHandler(Ragdoll ragdoll);

    /// <summary>
    /// Sets RerouteEntity on every receiver collected in Awake.
    /// </summary>
    public void SetHitEntity(Game.Character.CharacterController.HitEntity hitEntity)
    {
        foreach(var dr in damageRecievers)
        {
            dr.RerouteEntity = hitEntity;
        }
    }
}
