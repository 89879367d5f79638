/*
 * Drives a crew member shown in the main ship scene. Assigning Character refreshes the view and,
 * for a main character on a ship, shows the level-up icon only while no battle is running. When
 * enabled, it starts either a merge timer or a donation timer, and hooks leaving the alliance to
 * end the donation. Equipping a pet item creates or reuses one pet object that follows this
 * character, and wandering switches that pet between its follow and instant states.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships
{
    public class CharacterMainEntity : CharacterEntity, MainEntityInterface
    {
        public CharacterMainEntity() : base(false)
        {
        }

        public override PSCharacter Character
        {
            get => _psCharacter;
            set
            {
                _psCharacter = value;
                CharacterUpdate();
                var mainCharacter = _psCharacter as PSMainCharacter;
                // The icon state is only set for characters attached to a ship; for others it is
                // left as it was.
                if (mainCharacter?.PSShip != null)
                    SetLevelUpIconState(SingletonManager<BattleManager>.Instance.currentBattle == null &&
                                        mainCharacter.CanLevelUp);
            }
        }
        public PSMainCharacter PSMainCharacter => Character as PSMainCharacter;
        private void OnEnable()
        {
            if (Character != null)
            {
                // An unavailable character is mid-merge. Only available characters that are still
                // deployed or donated get the donation timer.
                if (!Character.IsAvailable)
                {
                    StartMergeTimer();
                }
                else if (!Character.DeploymentExpired || Character.IsDonated)
                {
                    StartDonationTimer();
                    // Removed first so that re-enabling keeps one handler; OnDestroy removes it.
                    SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate -= ForceDonationExpire;
                    SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate += ForceDonationExpire;
                }
            }
        }

        private void OnDestroy()
        {
            if (SingletonManager<AllianceManager>.Instance != null)
                SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate -= ForceDonationExpire;
        }

        public override void RemoveDonatedCrew(bool destroy, RoomEntity teleportTarget = null)
        {
            base.RemoveDonatedCrew(destroy, teleportTarget);
            ((PSMainShip) shipEntity.PSShip).PSMainCharacters.Remove(PSMainCharacter);
            TempSingleton<MainSceneUIManager>.Instance.UpdateAllResourcePanels(true);
        }
        public void RushMerge()
        {
            // Setting the available time to now ends the merge at once. The pending notification
            // coroutine is stopped and hidden before the expiry handler runs.
            Character.AvailableDate = Singleton<SharedManager>.Instance.CurrentTime(false);
            StopCoroutine("NotificationTimer");
            notification.SetActive(false); 
            MergeTimerExpired();
        }
        public override void WearView(ItemDesign itemDesign, ItemSubType subType) {
            base.WearView(itemDesign, subType);
            if (subType == ItemSubType.EquipmentPet) {
                // The pet object is created once from the PetMainEntity resource, scaled down and
                // placed on the character. Later equips reuse it and only swap its design and
                // sprite.
                if (pet == null) {
                    var prefab = UnityEngine.Resources.Load("PetEntities/PetMainEntity");
                    pet = Instantiate(prefab, transform.parent) as UnityEngine.GameObject;
                    pet.transform.localScale = new UnityEngine.Vector3(0.6f,0.6f,1f);
                    pet.transform.position = transform.position;
                    petEntity = pet.GetComponent<PixelStarships.PetEntities.PetMainEntity>();                    
                }
                
                pet.GetComponent<PixelStarships.PetEntities.PetMainEntity>().SetItemDesignModel(itemDesign);
                pet.GetComponent<PixelStarships.PetEntities.PetMainEntity>().UpdateSprite();
                pet.SetActive(true);
                
                pet.GetComponent<PixelStarships.PetEntities.PetMainEntity>().animationGetPositionDelegate = GivePetCharPos;

                pet.GetComponent<PixelStarships.PetEntities.PetMainEntity>().ToggleAnimationState(PixelStarships.PetEntities.PetEntity.AnimationState.Follow);


            }
        }
        private UnityEngine.Vector2 GivePetCharPos() {
            var position = gameObject.transform.position;
            // The pet aims for a point half a grid width below the character's position.
            return new UnityEngine.Vector2(position.x,(float)(position.y - (Grid.GRID_WIDTH / 2.0)));
        }

        public override void BeginWander() {
            base.BeginWander();
            if (petEntity!= null) {
                petEntity.ToggleAnimationState(PixelStarships.PetEntities.PetEntity.AnimationState.Follow);
            }
        }
        
        public override void StopWander() {
            base.StopWander();
            if (petEntity!= null) {
                // Stopping wander puts the pet in the Instant state instead of Follow.
                petEntity.ToggleAnimationState(PixelStarships.PetEntities.PetEntity.AnimationState.Instant);
            }
        }
    }
}
