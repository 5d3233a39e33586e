/*
 * Shows a collection informer above the building only while something is assembled: the flag set
 * by UpdateInformer gates ShowInformer, and a click on the informer opens the collections window.
 */
namespace Map.Buildings
{
    public class CollectionerHouse : Base
    {
        private bool m_IsAnyCompositeItemGathered;

        public override void ShowInformer()
        {
            if (m_IsAnyCompositeItemGathered == false)
                return;

            base.ShowInformer();
            // When the base checks pass, the base call has already removed the previous informer.
            informer = mapObject.CreateHUD("InformerCollection");
        }

        public void UpdateInformer(bool somethingIsAssembled)
        {
            m_IsAnyCompositeItemGathered = somethingIsAssembled;

            if (m_IsAnyCompositeItemGathered)
            {
                ShowInformer();
            }
            else
            {
                HideInformer();
            }
        }

        public override void OnInformerClicked()
        {
            var window = DialogsManager.GetWindowFSMUnityUI("CollectionsWindow", string.Empty);
            window.Show(.43f);
        }
    }
}
