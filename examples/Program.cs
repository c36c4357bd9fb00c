using Game.Character.CharacterController;
using PetSystem;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. It builds the scene, steps frames, and acts as the player
/// and the world would, printing a line for each thing that happens.
/// </summary>
public static class Program
{
    private static PetScene scene;

    public static void Main()
    {
        scene = new PetScene();
        PetEntity pet = scene.Manager.CurrentPet;
        Print(pet != null ? "pet loaded from the save: " + pet.Stats.Prefab.name + ", owner " + pet.Owner.name : "no saved pet");
        PetEntity.OnSwitchOnwer += (entity, old, current) => Print("owner: " + Name(old) + " -> " + Name(current));
        PetManager.PlayerTamePet += () => Print("the player tamed the pet; saved");
        scene.Step(10);

        if (pet == null)
        {
            scene.WildPet.Owner = scene.Player;
            pet = scene.Manager.CurrentPet;
        }

        pet.hitEntity.OnAggressive += (old, target) => Print("pet target: " + Name(target));
        pet.hitEntity.DiedEvent += () => Print("pet died");
        pet.GetComponent<RagdollHelper>().OnRaplace += helper => Print("pet replaced by its ragdoll");
        scene.Enemy.DamageEvent += (damage, damager) => Print("enemy takes " + damage + " from " + Name(damager) + ", health " + scene.Enemy.Health.Current);
        scene.Step(100);
        Print("pet follows the player, " + Distance(pet, scene.Player.transform) + " m away");

        scene.Player.OnHit(DamageType.MeleeHit, scene.Enemy, 5, Vector3.zero, Vector3.zero);
        scene.StepUntil(() => scene.Enemy.Health.Current < scene.Enemy.Health.Max, 500);
        scene.Enemy.OnHit(DamageType.Bullet, scene.Player, 200, Vector3.zero, Vector3.zero);
        Print("enemy dead: " + scene.Enemy.IsDead);

        scene.Player.GetInOutVehicle(scene.Vehicle, true);
        Print("player gets into the car");
        scene.StepUntil(() => pet.transform.parent == scene.Seat.transform && !pet.animatorController.enabled, 1000);
        Print("pet rides in the seat: " + (scene.Seat.Guest != null));
        scene.Player.GetInOutVehicle(scene.Vehicle, false);
        Print("player gets out of the car");
        scene.StepUntil(() => pet.transform.parent == null && pet.navigateAgent.enabled, 1000);
        Print("pet is out, " + Distance(pet, scene.Seat.ExitPosition) + " m from the exit");

        PetScene.Collide(pet, scene.Vehicle.GetComponent<Collider>(), new Vector3(0, 0, 20), Vector3.forward);
        Print("a car hits the pet: health " + pet.hitEntity.Health.Current);
        scene.StepUntil(() => pet.gameObject.activeSelf, 1000);
        Print("pet got up");

        pet.hitEntity.OnHit(DamageType.Bullet, scene.Enemy, 1000, Vector3.zero, Vector3.zero);
        scene.StepUntil(() => !scene.Manager.PetIsDead && pet.gameObject.activeSelf, 2000);
        Print("pet revived with health " + pet.hitEntity.Health.Current);
    }

    private static float Distance(PetEntity pet, Transform to)
    {
        return (float)System.Math.Round(Vector3.Distance(pet.transform.position, to.position), 1);
    }

    private static string Name(Object named)
    {
        return named != null ? named.name : "none";
    }

    private static void Print(string line)
    {
        System.Console.WriteLine("[" + Time.time.ToString("0.00") + " s] " + line);
    }
}
