using System.Collections.Generic;
using UnityEngine;

using Game.Character.CharacterController;
using Game.GlobalComponent;

namespace PetSystem
{

    public sealed class PetManager : MonoBehaviour
    {
        [SerializeField] private Player 		player;					// reference to the player
		[SerializeField] private PetStats 		pleyerPetStats;			// stas for plaeyr pet
		[SerializeField] private PetStatsUpgreder	statsUpgreder;			// upgrader for pet stats
		[SerializeField] private List<PetStats> allPetStats = new List<PetStats> ();

		static public event System.Action PlayerTamePet;					// event when the player tame pet

		private const string saveKey = "currentStats";						// constant string for save/load

		private bool ResurrectActivate;

		/// <summary>
		/// This stays at -1 until the pet first dies.
		/// </summary>
		private float _timeToResurrection  = -1; 							// reserve field
		private float _fullTimeResurrection = 30;							// time to resurrect pet

		private PetEntity 	_currentPet; 									// reserve field

		// public field for current Pet 
		//set - if the old pet exist then call UnsubcribeUpdateStats, set new pet and if it exist call UpdateStats
		public PetEntity CurrentPet 
		{
			get 
			{
				return _currentPet;
			}
			private set 
			{
				// Handlers are moved only when the pet really changes, so setting the same pet
				// twice does not subscribe it twice.
				if (_currentPet != value) 
				{
					//Unsubscrive method
					if (_currentPet != null) 
					{
						UnsubcribeUpdateStats();
					}

					_currentPet = value;
					
					//Subscrive method
					if (_currentPet != null) 
					{
						UpdateStats();
					}
				}
			}
		}

		static private PetManager _instance;								// reserve field

		//return _timeToResurrection
		public float TimeToResurrection{ get 
			{ 
				return _timeToResurrection;
			} 
		}

		//return true if current pet is not null and pet is dead
		public bool PetIsDead
		{ 
			get {

				// This is false when there is no pet.
				return _currentPet != null && _currentPet.hitEntity.IsDead;
			} 
		}

		//instance
		//get - find pet manager if it is not set
		static internal PetManager Instance 
		{ 
			get 
			{
				if (_instance == null) 
				{
					_instance = FindObjectOfType <PetManager> ();
				}
				
				return _instance;
			}
		}

		// Clear saved pet
		public static void Clear () 
		{
			PlayerPrefs.DeleteKey (saveKey);
		}

		#region Callbacks
		
		//method callback when swith owner for pet and give pet to the player
		public void SwitchOwner (PetEntity entity, HitEntity oldOwner, HitEntity currentOwner)
		{
			// Only changes that involve the player matter here; other owners' pets are ignored.
			if (oldOwner == currentOwner) { return; }
			
			if ( oldOwner == player || currentOwner == player)
			{
				
				// This keeps the previous pet so its death handler can be removed before the new
				// pet's handler is added.
				PetEntity owned = null;
				
				if (currentOwner == player) 
				{
					owned = CurrentPet;
					CurrentPet = entity;
				}
				else if (CurrentPet != entity) 
				{
					// A former pet of the player leaving changes nothing here.
					return;
				}
				else 
				{
					// The player's pet leaves: it is no longer the current pet and its death no
					// longer counts.
					CurrentPet = null;
					entity.hitEntity.DiedEvent -= PetDead;
				}
				
				Save ();
				
				if (CurrentPet != null) 
				{
					if (owned != null) 
					{
						owned.hitEntity.DiedEvent -= PetDead;
					}
					
					CurrentPet.hitEntity.DiedEvent += PetDead;

					PetPutOn ();

					// Removed first, so a second tamed pet does not add them twice.
					PetSkinManager.OnChangeActiveSkins -= PetPutOn;
					PetSkinManager.OnChangeActiveSkins += PetPutOn;

					PlayerDieManager.Instance.PlayerResurrectEvent -= ResurrectOwnerHandler;
					PlayerDieManager.Instance.PlayerResurrectEvent += ResurrectOwnerHandler;

					if (PlayerTamePet != null) 
					{
						PlayerTamePet();
					}
				} 
				else 
				{
					PetSkinManager.OnChangeActiveSkins -= PetPutOn;

					if (PlayerDieManager.Instance != null) 
					{
						PlayerDieManager.Instance.PlayerResurrectEvent -= ResurrectOwnerHandler;
					}
				}
			}
		}

		void PetPutOn () 
		{
			CurrentPet.petSkinHelper.PutOn (PetSkinManager.ActiveSkins);
		}

		#endregion

		#region MonoBehaviour CallBacks
		
		//Awake
		//Destroy, subscribe, load data from save
		void Awake () 
		{
			// A second manager is destroyed before it can subscribe or spawn a second pet.
			if (_instance != null && _instance != this) 
			{
				DestroyImmediate (this.gameObject);
				return;
			}
			
			if (_instance == null) 
			{
				_instance = this;
			}
			
			if (_instance == this) 
			{
				PetEntity.OnSwitchOnwer += SwitchOwner;
				
				pleyerPetStats.ClearPrefab ();
				
				// Load must run after ClearPrefab and before CreatePet. If no saved id matches a
				// prefab, the stats keep no prefab and no pet is spawned.
				Load ();
				
				CreatePet ();
			}
		}

		//OnDestroy
		//Unsubscribe 
		private void OnDestroy()
		{
			// The static events outlive this object, so only the registered instance removes its
			// handlers.
			if (_instance == this) 
			{
				_instance = null;

				PetEntity.OnSwitchOnwer -= SwitchOwner;		

				PetSkinManager.OnChangeActiveSkins -= PetPutOn;

				if (PlayerDieManager.Instance != null) 
				{
					PlayerDieManager.Instance.PlayerResurrectEvent -= ResurrectOwnerHandler;
				}
			}
		}

		//FixedUpdate
		//resurrect pet
		void FixedUpdate () 
		{
			if (ResurrectActivate) 
			{
				_timeToResurrection -= Time.fixedDeltaTime; 
				// The timer is clamped so TimeToResurrection reads 0 rather than a negative value
				// after the revive. At a fixed step of 0.02 s, the 30 s wait takes 1500 steps.
				if (_timeToResurrection <= 0) 
				{
					_timeToResurrection  = 0;
					
					ResurrectActivate = false;
					
					if (CurrentPet != null) 
					{
						CurrentPet.Relive ();
					}
				}
			}
		}
		
		#endregion
		
		//Load sata
		void Load () 
		{
			Debug.LogWarning ("Will Load currentStats");
			if (PlayerPrefs.HasKey (saveKey)) 
			{
				string id = PlayerPrefs.GetString (saveKey);
				
				Debug.LogWarning ("Load Pet " + id);
				
				foreach (var item in allPetStats) 
				{
					// The saved value is a prefab name, which stays the same from one run to the
					// next, so it is matched against each entry's prefab name.
					if (item.Prefab.name == id) 
					{
						pleyerPetStats.Copy (item);
						
						break;
					}
				}

				statsUpgreder.UpdateAllStats ();
			}
		}
		
		//method callback for pet dead
		void PetDead () 
		{
			ResurrectActivate = true;

			// Each death restarts the full wait, even if a countdown is already running.
			_timeToResurrection = _fullTimeResurrection;
		}

		void CreatePet () { 
			if (pleyerPetStats.Prefab != null) 
			{
				// The point is a random spot within 1.5 units of the player on the ground plane,
				// at the player's height. For example, a circle sample of (0.4, -0.6) becomes an
				// offset of (0.6, 0, -0.9).
				CurrentPet = PoolManager.Instance.GetFromPool (pleyerPetStats.Prefab).GetComponent<PetEntity>();

				Vector2 position = Random.insideUnitCircle * 1.5f;

				Vector3 pos = player.transform.position + new Vector3 (position.x, 0, position.y) ;

				// Warp places the agent at the point directly, without walking a path to it.
				CurrentPet.navigateAgent.Warp (pos);

				CurrentPet.Owner = player;

				CurrentPet.Stats = pleyerPetStats;

				UpdateStats ();
			}
		}

		// handler for resurrect owner
		void ResurrectOwnerHandler (float resurrectionTime)
		{
			if (CurrentPet != null) 
			{
				// When the player revives, a dead pet comes back at once and is moved back beside
				// the player.
				Vector2 position = Random.insideUnitCircle * 1.5f;

				Vector3 pos = player.transform.position + new Vector3 (position.x, 0, position.y);

				if (CurrentPet.hitEntity.IsDead) 
				{
					// The pet gets up where its ragdoll lies, so the ragdoll is moved there first.
					Ragdoll ragdoll = CurrentPet.GetComponent<RagdollHelper> ().CurrentRagdoll;
					if (ragdoll != null) 
					{
						ragdoll.transform.position = pos;
					}

					CurrentPet.Relive();
				}

				CurrentPet.navigateAgent.Warp (pos);
			}
		}

		//Save data
		void Save () 
		{
			if (CurrentPet != null) 
			{
				Debug.LogWarning ("Save Pet " + CurrentPet.Stats.Prefab.name);
				
				PlayerPrefs.SetString (saveKey, CurrentPet.Stats.Prefab.name);
				// Flushes the name to disk so the tamed pet survives a restart.
				PlayerPrefs.Save ();
			}
			else if (PlayerPrefs.HasKey (saveKey))
			{
				PlayerPrefs.DeleteKey (saveKey);
				PlayerPrefs.Save ();
			}
		}

		//Update stats
		void UpdateStats () 
		{
			pleyerPetStats.OnHPUpdate += SetHealth;
			pleyerPetStats.OnRegenerationUpdate += SetHealthRegeneration;
			pleyerPetStats.OnAttackDamageUpdate += SetAttackDamage;
			pleyerPetStats.OnAttackSpeedUpdate += SetAttackSpeed;
			
			pleyerPetStats.OnBulletArmorUpdate += SetBulletsDefence;
			pleyerPetStats.OnEnergyArmorUpdate += SetEnergyDefence;
			pleyerPetStats.OnExplosionArmorUpdate += SetExplosionsDefence;
			
			SetHealth (pleyerPetStats.HP);
			SetHealthRegeneration (pleyerPetStats.Regeneration);
			SetAttackDamage (pleyerPetStats.AttackDamage);
			SetAttackSpeed (pleyerPetStats.AttackSpeed);
			
			SetBulletsDefence (pleyerPetStats.BulletArmor);
			SetEnergyDefence (pleyerPetStats.EnergyArmor);
			SetExplosionsDefence (pleyerPetStats.ExplosionArmor);
		}

		//unsubcribe update stats
		void UnsubcribeUpdateStats () 
		{
			pleyerPetStats.OnHPUpdate -= SetHealth;
			pleyerPetStats.OnRegenerationUpdate -= SetHealthRegeneration;
			pleyerPetStats.OnAttackDamageUpdate -= SetAttackDamage;
			pleyerPetStats.OnAttackSpeedUpdate -= SetAttackSpeed;
			
			pleyerPetStats.OnBulletArmorUpdate -= SetBulletsDefence;
			pleyerPetStats.OnEnergyArmorUpdate -= SetEnergyDefence;
			pleyerPetStats.OnExplosionArmorUpdate -= SetExplosionsDefence;
		}

		//set pet health
		void SetHealth (float value) 
		{
			// Stat events can fire while no pet exists.
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.Health.Setup (value, value);
			}
		}

		//set pet regeneration
		void SetHealthRegeneration (float value) 
		{
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.Health.RegenPerSecond = value;
			}
		}

		//set pet attack damage
		void SetAttackDamage (float value) 
		{
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.Damage = value;
			}
		}

		//set pet attack speed
		void SetAttackSpeed (float value) 
		{
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.AttackSpeed = value;
			}
		}

		//set pet bullets defence
		void SetBulletsDefence (float value) 
		{
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.Defence.SetValue(DamageType.Bullet, value);
			}
		}

		//set pet energy defence
		void SetEnergyDefence (float value) 
		{
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.Defence.SetValue(DamageType.Energy, value);
			}
		}

		//set pet explosions defence
		void SetExplosionsDefence (float value) 
		{
			if (CurrentPet != null) 
			{
				CurrentPet.hitEntity.Defence.SetValue(DamageType.Explosion, value);
			}
		}			
		
    }
}
