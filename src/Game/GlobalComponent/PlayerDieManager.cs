using System;
using System.Collections;
using Game.Character.CharacterController;
using UnityEngine;

namespace Game.GlobalComponent
{
    /// <summary>
    /// Brings the player back resurrectDelay seconds after it dies. The scene holds one.
    /// </summary>
    public class PlayerDieManager : MonoBehaviour
    {
        private static PlayerDieManager instance;

        [SerializeField]
        private Player player;
        [SerializeField]
        private float resurrectDelay = 5f;

        /// <summary>
        /// Raised with the delay once the player is alive again.
        /// </summary>
        public event Action<float> PlayerResurrectEvent;

        public static PlayerDieManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<PlayerDieManager>();
                }

                return instance;
            }
        }

        private void Start()
        {
            // Unset in the scene: the scene's player.
            if (player == null)
            {
                player = FindObjectOfType<Player>();
            }

            player.DiedEvent += PlayerDied;
        }

        private void OnDestroy()
        {
            if (player != null)
            {
                player.DiedEvent -= PlayerDied;
            }
        }

        private void PlayerDied()
        {
            StartCoroutine(ResurrectPlayer());
        }

        private IEnumerator ResurrectPlayer()
        {
            yield return new WaitForSeconds(resurrectDelay);

            player.Resurrect();

            if (PlayerResurrectEvent != null)
            {
                PlayerResurrectEvent(resurrectDelay);
            }
        }
    }
}
