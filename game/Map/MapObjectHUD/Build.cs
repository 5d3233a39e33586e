/*
 * Shows the confirm/cancel HUD while a new object is being placed. Start reports the build process
 * as started and wires both buttons. Yes acts only when the object is droppable: it then sends
 * analytics, drops the object, removes this HUD, reports completion and signals the tutorial. No
 * removes both the object and the HUD and reports the cancel. Update runs every frame and swaps
 * the yes button for its disabled copy while the object cannot be placed. It also hides the no
 * button during the Decoration tutorial.
 */
using Core;
using Game.Windows.UnityGui;
using I2.Loc;
using UnityEngine;

namespace Map.MapObjectHUD
{
    public class Build : Base
    {
        public UnityUISimpleTouch yesButton;

        public UnityUISimpleTouch noButton;

        public GameObject disabledYesButton;

        private System.Action clickCallYes;

        private System.Action clickCallNo;

        protected override void Start()
        {
            base.Start();

            var map = Singleton<Game.Main>.Instance.map;

            map.MapBuildingProcessController.BuildingProcessStarted(this.mapObject); 


            this.clickCallYes = () =>
            {
                // When the object is not droppable, the tap does nothing and this HUD stays.
                if (this.mapObject.move.Dropable())
                {
                    var anData = new System.Collections.Hashtable()
                    {
                        {"gameCoin", Game.State.current.GameCurrency.Val},
                        {"decoration", this.mapObject.identifier},
                        {"cost", this.mapObject.currentLevel.cost.Currency.Cost.Val},
                        {"premiumCoin", Game.State.current.PremiumCurrency.Val},
                        {"Status", "Success"}
                    };
                    Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyDecoration, anData);

                    this.mapObject.move.Drop();
                    this.mapObject.RemoveHUD("Build");

                    map.MapBuildingProcessController.BuildingProcessCompleted(this.mapObject); 

                    Tutorial.Trigger(Tutorial.Signal.BuildingStarted);
                }
            };
            this.clickCallNo = () =>
            {
                this.mapObject.Remove();
                this.mapObject.RemoveHUD("Build");

                map.MapBuildingProcessController.BuildingProcessCanceled(this.mapObject); 
            };

            this.yesButton.SetCallback(this.clickCallYes);
            this.noButton.SetCallback(this.clickCallNo);
        }

        protected override void Update()
        {
            base.Update();

            var canPlace = this.mapObject.move.Placeable();

            this.yesButton.gameObject.SetActive(canPlace);
            this.disabledYesButton.SetActive(!canPlace);
            this.noButton.gameObject.SetActive(!Tutorial.IsTutorialActive(Tutorial.Type.Decoration));
        }
    }
}
