/*
 * Shows one store product in the UI and drives its purchase button. When the product data changes
 * or the component is re-enabled, dirtyUpdate fills whichever optional text fields, button and
 * image content are assigned. Once the user owns the product, the price field shows the purchased
 * label and the button is disabled. TryPurchase fires the click events, starts a purchase through
 * the store behaviour and chains onPurchaseAttemptComplete. That method fires the finished events
 * and checks ownership again.
 */
using System.Collections;
using System.Collections.Generic;
using Canis.utils.localization;
using solnerex.core;
using solnerex.core.commands;
using solnerex.core.prefabs;
using solnerex.core.prefabs.implementations.byflavor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace solnerex.iap.store
{
    public class IAPProductRenderer: VersionedSubscriber<IAPProductDataComponent>
    {
        [SerializeField]
        private string purchasedLocKey = "shop.purchased";
        
        private IAPStoreBehaviour storeBehaviour;

        [Header("Product UI Elements (Optional)")]
        [SerializeField]
        private TMP_Text titleText;
        
        [SerializeField]
        private TMP_Text descriptionText;
        
        [SerializeField]
        private TMP_Text priceText;
        
        [SerializeField]
        private Button purchaseButton;

        [SerializeField]
        private GameObject contentAnchor;

        private GameObject content;

        [SerializeField]
        private UnityEvent purchaseClickedEvents;

        [SerializeField]
        private UnityEvent purchaseFinishedEvents;

        private void Awake()
        {
            // Resolved once in Awake; dirtyUpdate and the purchase methods use it without a null
            // check.
            storeBehaviour = Finder.FindOrThrow<IAPStoreBehaviour>();
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Refreshes only when a model is already set, because dirtyUpdate reads Model without
            // a null check.
            if (model != null)
                dirtyUpdate();
        }
        
        protected override void dirtyUpdate()
        {
            if(titleText != null)
                titleText.text = Canis.utils.localization.L.LocalizeIfNeeded(Model.Label);
            
            if(descriptionText!=null)
                descriptionText.text = Canis.utils.localization.L.LocalizeIfNeeded(Model.Description);

            // Ownership is read once and drives both the price text and the button, so an owned
            // product shows the purchased label and cannot be bought again.
            var isProductOwned = storeBehaviour.UserOwnsProduct(Model.Id);
            if (priceText != null)
                priceText.text = isProductOwned ? L.LT(purchasedLocKey) : Model.Price;
           //if we own the product, price should say purchased
           
           if(purchaseButton != null)
               purchaseButton.interactable = !isProductOwned;
           
           // The content prefab is chosen by flavor from the product's image string, through the
           // nearest PrefabByFlavorLoader among the parents. Any earlier instance is destroyed
           // first so repeated refreshes don't stack copies under the anchor.
           if (contentAnchor != null && !string.IsNullOrEmpty(Model.product.Image))
           {
               var prefabLoader = this.GetComponentInParent<PrefabByFlavorLoader>();
               var flavors = new List<string>{Model.product.Image};
               var flavorContext = new PrefabFlavorContext(flavors);
               if (content != null)
                   Destroy(content);
               content = prefabLoader.GetAndInstantiatePrefab(flavorContext, contentAnchor.transform).gameObject;
           }
        }

        public void TryPurchase(IEnumerator failCallback)
        {
            purchaseClickedEvents.Invoke();
            
            var command = storeBehaviour.Purchase(Model.Id);

            // failCallback is attached with OrElse when the store returns a command. When Purchase
            // returns null, failCallback runs on its own, so onPurchaseAttemptComplete is chained
            // in both cases.
            if (command != null)
            {
                command.OrElse(failCallback).Then(onPurchaseAttemptComplete).Execute();
            }
            else
            {
                failCallback.Then(onPurchaseAttemptComplete).Execute();
            }
        }

        public void onPurchaseAttemptComplete()
        {
            purchaseFinishedEvents.Invoke();

             // Ownership is checked again here rather than read from the command. The label and
             // button change only if the store now reports the product as owned; otherwise nothing
             // is reset.
             if (storeBehaviour.UserOwnsProduct(Model.Id))
            {
                if (priceText != null)
                    priceText.text = L.LT(purchasedLocKey);

                if (purchaseButton != null)
                    purchaseButton.interactable = false;
            }
        }


    }
}
