/*
 * An empty MonoBehaviour component; it declares no fields or methods of its own.
 */
using UnityEngine;

namespace Game.Weapons
{
    public class Weapon : MonoBehaviour
    {
    }
}
