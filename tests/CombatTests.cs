/*
 * Drives the pet's combat through a PetScene that Fresh.Scene rebuilds at the start of every test.
 * Time advances with Step and StepUntil, and results are read from Animator parameters, health
 * values and AggresionTarget. The asserted numbers fit a fixed 0.02 s step: in HealthRules, 100
 * regeneration per second over 10 steps adds 20. StepUntil's result is asserted, so a condition
 * not met within its step limit fails the test.
 */
using Game.Character.CharacterController;
using Game.Enemy;
using PetSystem;
using UnityEngine;
using Xunit;

public class CombatTests
{
    private static readonly Vector3 Z = Vector3.zero;

    /// <summary>
    /// Builds a bare enemy on PetScene.EnemyLayer with a capsule collider centred one unit up. The
    /// returned HitEntity is what the tests use as a target.
    /// </summary>
    private static HitEntity Foe(Vector3 at)
    {
        GameObject o = new GameObject("Foe");
        o.layer = PetScene.EnemyLayer;
        o.transform.position = at;
        o.AddComponent<CapsuleCollider>().center = Vector3.up;
        return o.AddComponent<HitEntity>();
    }

    private static Animator Anim(Component c)
    {
        return c.GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// a is a copy (Vector3 is a struct), so giving it b's height only flattens the measure:
    /// (0,5,0) to (3,0,4) gives 5, not about 7.07.
    /// </summary>
    private static float Flat(Vector3 a, Vector3 b)
    {
        a.y = b.y;
        return Vector3.Distance(a, b);
    }

    [Fact] // Runs when far, walks near, stops at the owner's edge; far and unseen (not before) it drops its target and warps.
    public void FollowsAndWarpsUnseen()
    {
        var s = Fresh.Scene();
        PetEntity pet = s.WildPet;
        pet.Owner = s.Player;
        s.Player.transform.position = new Vector3(0, 0, 30);
        s.Step(10);
        Assert.True(Anim(pet).GetBool("Run"));
        Assert.Equal(1, Anim(pet).GetFloat("Speed"), 2);
        Assert.True(s.StepUntil(() => !Anim(pet).GetBool("Run"), 500));
        s.Step();
        Assert.Equal(2f / 6, Anim(pet).GetFloat("Speed"), 2);
        Assert.True(s.StepUntil(() => pet.navigateAgent.HasReachedDestination, 500));
        s.Step();
        Assert.Equal(1.1f, Flat(pet.transform.position, s.Player.transform.position), 3);
        Assert.Equal(0, Anim(pet).GetFloat("Speed"));

        // The owner is hurt by the enemy before leaving, so the pet holds a target while far off.
        // The next asserts show that distance alone, while the pet is still in view, changes
        // neither the target nor its place.
        s.Player.OnHit(DamageType.MeleeHit, s.Enemy, 1, Z, Z);
        s.Player.transform.position = new Vector3(0, 0, -40);
        s.Step(20);
        Assert.Equal(s.Enemy, pet.hitEntity.AggresionTarget);
        Assert.True(pet.transform.position.z > 20);
        // Turning the camera to face -z is what takes the pet out of view here; the warp must
        // follow within ten steps.
        s.Camera.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
        Assert.True(s.StepUntil(() => pet.transform.position.z < 0, 10));
        Assert.Null(pet.hitEntity.AggresionTarget);
        Assert.False(pet.IsVisible);
        float d = Vector3.Distance(pet.transform.position, s.Player.transform.position);
        Assert.True(d > 19 && d < 21, "at " + d);
    }

    [Fact] // The nearest enemy hurting the owner is taken, hit after attack time / speed, the next on its death; a lost target breaks the swing.
    public void DefendsOwner()
    {
        var s = Fresh.Scene();
        PetEntity pet = s.WildPet;
        s.Step();
        pet.Owner = s.Player;
        // With AttackSpeed 2 the hit is expected 0.55 to 0.6 s after OnBeginAttack, a window of
        // two or three steps.
        pet.hitEntity.AttackSpeed = 2;
        HitEntity far = Foe(new Vector3(-8, 0, 8));
        float begin = -1, hit = -1;
        bool broken = false;
        pet.hitEntity.OnBeginAttack += () => begin = Time.time;
        pet.hitEntity.OnBreakAttack += () => broken = true;
        s.Enemy.DamageEvent += (dmg, by) => hit = by == pet.hitEntity ? Time.time : hit;
        s.Player.OnHit(DamageType.MeleeHit, s.Enemy, 1, Z, Z);
        s.Player.OnHit(DamageType.MeleeHit, far, 1, Z, Z);
        Assert.Equal(s.Enemy, pet.hitEntity.AggresionTarget);
        Assert.True(s.StepUntil(() => hit > 0, 500));
        // The enemy starts at 100 (see HealthRules), so 85 is one pet hit of 15.
        Assert.Equal(85, s.Enemy.Health.Current);
        Assert.InRange(hit - begin, 0.55f, 0.6f);

        // A 1000 bullet kills s.Enemy, and the far foe must become the target at once, with no
        // step.
        s.Enemy.OnHit(DamageType.Bullet, null, 1000, Z, Z);
        Assert.Equal(far, pet.hitEntity.AggresionTarget);
        begin = -1;
        Assert.True(s.StepUntil(() => begin > 0, 500));
        Assert.True(Anim(pet).GetBool("Attack"));
        // Killing the far foe mid-swing, before any step, must leave no target, raise
        // OnBreakAttack and clear the Attack parameter.
        far.OnHit(DamageType.Bullet, null, 1000, Z, Z);
        Assert.Null(pet.hitEntity.AggresionTarget);
        Assert.True(broken);
        Assert.False(Anim(pet).GetBool("Attack"));
    }

    [Fact] // A hard hit hurts and ragdolls the pet; limb damage reaches it; it gets up after the wake-up time where the model lies, with the pose back, also after an early ReturnModel; a failed knockdown leaves it up.
    public void KnockdownAndGetUp()
    {
        var s = Fresh.Scene();
        PetEntity pet = s.WildPet;
        s.Step();
        // The pet is hit by the vehicle's collider with (-20,0,0) and normal -right. This does 20
        // damage, taking health from 100 to 80, and the pet object switches off.
        PetScene.Collide(pet, s.Vehicle.GetComponent<Collider>(), new Vector3(-20, 0, 0), -Vector3.right);
        Assert.Equal(80, pet.hitEntity.Health.Current);
        Assert.False(pet.gameObject.activeSelf);
        Ragdoll ragdoll = pet.GetComponent<RagdollHelper>().CurrentRagdoll;
        Assert.True(ragdoll.gameObject.activeSelf);
        ragdoll.RootBone.GetComponent<BodyPartDamageReciever>().OnHit(DamageType.Bullet, s.Enemy, 5, Z, Z);
        Assert.Equal(75, pet.hitEntity.Health.Current);
        // The root is moved and the spine bent 40° about z while the pet lies, so the get-up can
        // be checked to take the ragdoll's place and pose.
        ragdoll.RootBone.position += new Vector3(2, 0, 1);
        Quaternion pose = Quaternion.Euler(0, 0, 40);
        ragdoll.RootBone.Find("Spine").localRotation = pose;
        float down = Time.time;
        Assert.True(s.StepUntil(() => pet.gameObject.activeSelf, 400));
        Assert.InRange(Time.time - down, 5f, 5.2f);
        Assert.True(ragdoll.GetComponent<Animator>().GetBool("LeftUp"));
        Assert.False(ragdoll.gameObject.activeSelf);
        Assert.Equal(5, pet.transform.position.x, 3);
        Assert.Equal(-2, pet.transform.position.z, 3);
        Assert.True(Quaternion.Angle(pose, pet.petSkinHelper.transform.Find("Root").Find("Spine").localRotation) < 0.1f);

        RagdollHelper helper = pet.GetComponent<RagdollHelper>();
        PetScene.Collide(pet, s.Vehicle.GetComponent<Collider>(), new Vector3(-20, 0, 0), -Vector3.right);
        // ReturnModel is called early, then the pet is knocked down again; the get-up must still
        // work from the new ragdoll.
        helper.CurrentRagdoll.ReturnModel();
        PetScene.Collide(pet, s.Vehicle.GetComponent<Collider>(), new Vector3(-20, 0, 0), -Vector3.right);
        ragdoll = helper.CurrentRagdoll;
        ragdoll.RootBone.rotation = Quaternion.Euler(0, 0, -30) * ragdoll.RootBone.rotation;
        Assert.True(s.StepUntil(() => pet.gameObject.activeSelf, 400));
        Assert.True(ragdoll.GetComponent<Animator>().GetBool("RightUp"));

        // With no Model the replace call must throw, and the pet must stay active with no ragdoll
        // recorded.
        helper.Model = null;
        Assert.ThrowsAny<System.Exception>(() => helper.Raplace(DamageType.Collision));
        Assert.True(pet.gameObject.activeSelf && helper.CurrentRagdoll == null);
    }

    [Fact] // Strikes back when ownerless, not at itself nor outside the layer mask; owned (while disabled): limb resolves to its entity, the owner's victim is taken, none with aggression off.
    public void TargetChoice()
    {
        var s = Fresh.Scene();
        PetHitEntity h = s.WildPet.hitEntity;
        s.Step();
        h.gameObject.layer = PetScene.EnemyLayer;
        h.OnHit(DamageType.Collision, h, 1, Z, Z);
        h.OnHit(DamageType.MeleeHit, s.Player, 1, Z, Z);
        Assert.Null(h.AggresionTarget);
        h.OnHit(DamageType.MeleeHit, s.Enemy, 1, Z, Z);
        Assert.Equal(s.Enemy, h.AggresionTarget);

        // The owner is set while the hit entity is disabled; the owner-based choices below show
        // that re-enabling it still links it to the owner.
        h.AggresionTarget = null;
        h.enabled = false;
        s.WildPet.Owner = s.Player;
        h.enabled = true;
        HitEntity foe = Foe(new Vector3(0, 0, 4));
        BodyPartDamageReciever limb = new GameObject("Limb").AddComponent<BodyPartDamageReciever>();
        limb.RerouteEntity = foe;
        s.Player.OnHit(DamageType.MeleeHit, limb, 1, Z, Z);
        Assert.Equal(foe, h.AggresionTarget);
        // Here the player is the attacker, so the owner's victim s.Enemy replaces foe as the
        // target.
        s.Enemy.OnHit(DamageType.MeleeHit, s.Player, 1, Z, Z);
        Assert.Equal(s.Enemy, h.AggresionTarget);
        h.IsAggression = false;
        Assert.Null(h.AggresionTarget);
        s.Player.OnHit(DamageType.MeleeHit, foe, 1, Z, Z);
        Assert.Null(h.AggresionTarget);
    }

    [Fact] // Defence by type, regeneration up to the maximum, a dead entity ignores hits and regains nothing.
    public void HealthRules()
    {
        var s = Fresh.Scene();
        HitEntity e = s.Enemy;
        int events = 0;
        e.DamageEvent += (d, by) => events++;
        // Bullet defence 0.75 cuts 40 to 10, so health goes from 100 to 90. Melee has no defence
        // set, so the next 40 lands in full: 90 to 50.
        e.Defence.SetValue(DamageType.Bullet, 0.75f);
        e.OnHit(DamageType.Bullet, null, 40, Z, Z);
        Assert.Equal(90, e.Health.Current, 3);
        e.OnHit(DamageType.MeleeHit, null, 40, Z, Z);
        Assert.Equal(50, e.Health.Current, 3);
        // Ten steps at 100 per second add 20 (50 to 70); 20 more steps would add 40 but stop at
        // the maximum of 100.
        e.Health.RegenPerSecond = 100;
        s.Step(10);
        Assert.Equal(70, e.Health.Current, 3);
        s.Step(20);
        Assert.Equal(100, e.Health.Current);
        // A hit of 150 kills from 100. The next hit and 10 steps of regeneration change nothing,
        // so health stays 0 and three DamageEvents are counted: the two early hits and the killing
        // one.
        e.OnHit(DamageType.MeleeHit, null, 150, Z, Z);
        Assert.True(e.IsDead);
        e.OnHit(DamageType.MeleeHit, null, 1, Z, Z);
        s.Step(10);
        Assert.Equal(0, e.Health.Current);
        Assert.Equal(3, events);
    }

    [Fact] // Nearest first, kept until updateTime passes, dead ones dropped, destroyed ones too.
    public void TargetOrder()
    {
        var s = Fresh.Scene();
        TargetOrderer o = new TargetOrderer(s.Player.transform, 0.1f);
        HitEntity a = Foe(new Vector3(4, 0, 0)), b = Foe(new Vector3(2, 0, 0));
        o.Add(a);
        o.Add(b);
        Assert.Equal(b, o.Target);
        b.transform.position = new Vector3(9, 0, 0);
        Assert.Equal(b, o.Target);
        // Six steps are 0.12 s, past the 0.1 s update time, so a at 4 now leads b at 9.
        s.Step(6);
        Assert.Equal(a, o.Target);
        a.OnHit(DamageType.MeleeHit, null, 500, Z, Z);
        o.ForceUpdateorder();
        a.Resurrect();
        Assert.Equal(b, o.Target);
        // DestroyImmediate removes b at once. After the forced update the target is null although
        // a lives again, so the earlier update dropped the dead a for good.
        Object.DestroyImmediate(b.gameObject);
        o.ForceUpdateorder();
        Assert.Null(o.Target);
    }

    [Fact] // A soft hit does nothing; a BigDynamic body counts three times, a hit along the pet's forward twice, against the normal as much.
    public void CollisionForce()
    {
        var s = Fresh.Scene();
        PetEntity pet = s.WildPet;
        Collider car = s.Vehicle.GetComponent<Collider>();
        s.Step();
        PetScene.Collide(pet, car, new Vector3(-9, 0, 0), -Vector3.right);
        Assert.Equal(100, pet.hitEntity.Health.Current);
        Assert.True(pet.gameObject.activeSelf);
        // A speed of 6 along the pet's forward counts twice: 12 damage, 100 to 88. With the normal
        // reversed on the next line the same 12 lands, 88 to 76.
        PetScene.Collide(pet, car, new Vector3(0, 0, 6), Vector3.forward);
        Assert.Equal(88, pet.hitEntity.Health.Current, 3);
        PetScene.Collide(pet, car, new Vector3(0, 0, 6), -Vector3.forward);
        Assert.Equal(76, pet.hitEntity.Health.Current, 3);
        // NameToLayer must find BigDynamic (a layer above 0), or the last hit would not test the
        // factor.
        car.gameObject.layer = LayerMask.NameToLayer("BigDynamic");
        Assert.True(car.gameObject.layer > 0);
        // A speed of 4 on a BigDynamic body counts three times: 12 damage, 76 to 64.
        PetScene.Collide(pet, car, new Vector3(-4, 0, 0), -Vector3.right);
        Assert.Equal(64, pet.hitEntity.Health.Current, 3);
    }
}
