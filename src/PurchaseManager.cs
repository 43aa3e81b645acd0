/*
 * Connects the game to Unity IAP: car skins are registered as non-consumable products, and a
 * purchase unlocks the matching skin in PlayerPrefs. InitializePurchasing builds carMap, which
 * links product ids to child names under gm.skinAssetsContainer, and starts asynchronous store
 * setup. OnInitialized stores the controller and extensions that IsInitialized checks before
 * BuyProductID and RestorePurchases act. BuyCar maps a model name back to its product id, and the
 * store reports through ProcessPurchase or OnPurchaseFailed. The controller, extension provider
 * and carMap are static, shared by every instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class PurchaseManager : MonoBehaviour, IStoreListener {
    public GameManager gm;

    /// <summary>
    /// Static, so once set they are seen by every PurchaseManager; both stay null until
    /// OnInitialized runs.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";       

    public static string BUY_CAR_SHUTTLE = "buy_car_shuttle";
    public static string BUY_CAR_STAIR_CAR = "buy_car_stair_car";
    public static string BUY_CAR_PIZZA_CAR = "buy_car_pizza_car";
    public static string BUY_CAR_SMART_CAR = "buy_car_smart_car";
    public static string BUY_CAR_APPLE_CAR = "buy_car_apple_car";
    public static string BUY_CAR_DELOREAN = "buy_car_delorean";
    public static string BUY_CAR_ICE_CREAM_TRUCK = "buy_car_ice_cream_truck";
    public static string BUY_CAR_PICKUP_TRUCK = "buy_car_pickup_truck";
    public static string BUY_CAR_REMOTE_CONTROL_CAR = "buy_car_remote_control_car";
    public static string BUY_CAR_COP = "buy_car_cop";
    public static string BUY_CAR_CHECKERED_TAXI = "buy_car_checkered_taxi";
    public static string BUY_CAR_MODEL_T_CAR = "buy_car_model_t_car";
    public static string BUY_CAR_ARMY_JEEP = "buy_car_army_jeep";
    public static string BUY_CAR_FAST_RACER = "buy_car_fast_racer";
    public static string BUY_CAR_A_TEAM_VAN = "buy_car_a_team_van";
    public static string BUY_CAR_WIENERMOBILE = "buy_car_wienermobile";
    public static string BUY_CAR_BRITISH_CAR = "buy_car_british_car";
    public static string BUY_CAR_GOLD_LAMBO = "buy_car_gold_lambo";
    public static string BUY_CAR_RELIANT_ROBIN = "buy_car_reliant_robin";
    public static string BUY_CAR_QUANTUM = "buy_car_quantum";
    public static string BUY_CAR_MOUSE_TRAP_CAR = "buy_car_mouse_trap_car";    

    /// <summary>
    /// Product id to skin asset name; each value must equal a child's name under
    /// gm.skinAssetsContainer for BuyCar, the startup check and ProcessPurchase to find it.
    /// </summary>
    public static Dictionary<string, string> carMap;

    /// <summary>
    /// Skips setup when a controller already exists from an earlier instance.
    /// </summary>
    void Start () {
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() {
        if (IsInitialized()) { return; }

        // Rebuilt on each initialization attempt; Dictionary.Add throws if the same product id is
        // added twice.
        carMap = new Dictionary<string, string>();
        carMap.Add(BUY_CAR_STAIR_CAR, "StairCar");
        carMap.Add(BUY_CAR_PIZZA_CAR, "PizzaCar");
        carMap.Add(BUY_CAR_DELOREAN, "Delorean");
        carMap.Add(BUY_CAR_ICE_CREAM_TRUCK, "IceCreamTruck");
        carMap.Add(BUY_CAR_PICKUP_TRUCK, "PickupTruck");
        carMap.Add(BUY_CAR_REMOTE_CONTROL_CAR, "RCCar");
        carMap.Add(BUY_CAR_COP, "Cop");
        carMap.Add(BUY_CAR_CHECKERED_TAXI, "CheckeredTaxi");
        carMap.Add(BUY_CAR_MODEL_T_CAR, "ModelTCar");
        carMap.Add(BUY_CAR_ARMY_JEEP, "ArmyJeep");
        carMap.Add(BUY_CAR_FAST_RACER, "FastRacer");
        carMap.Add(BUY_CAR_A_TEAM_VAN, "ATeamVan");
        carMap.Add(BUY_CAR_WIENERMOBILE, "Wienermobile");
        carMap.Add(BUY_CAR_BRITISH_CAR, "BritishCar");
        carMap.Add(BUY_CAR_GOLD_LAMBO, "GoldLambo");
        carMap.Add(BUY_CAR_RELIANT_ROBIN, "ReliantRobin");
        carMap.Add(BUY_CAR_QUANTUM, "Quantum");
        carMap.Add(BUY_CAR_MOUSE_TRAP_CAR, "MouseTrapCar");
        carMap.Add(BUY_CAR_APPLE_CAR, "AppleCar");
        carMap.Add(BUY_CAR_SMART_CAR, "SmartCar");
        carMap.Add(BUY_CAR_SHUTTLE, "Shuttle");

        
        // Logs an error for each skin asset whose name matches no carMap value, such as a child
        // named Van with no entry; setup continues either way.
        bool found;
        // Verify there is a mapping for every skin
        foreach (Transform t in gm.skinAssetsContainer.transform) {
            found = false;
            foreach (KeyValuePair<string, string> kp in carMap) {
                if (kp.Value == t.name) {
                    found = true;
                    break;
                }
            }
            if (!found) { Debug.LogError("Car \"" + t.name + "\" does not have a product id."); }
        }
        

        // Each product is registered as NonConsumable; Initialize returns at once and reports back
        // through OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(BUY_CAR_SHUTTLE, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_STAIR_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_PIZZA_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_DELOREAN, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_ICE_CREAM_TRUCK, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_PICKUP_TRUCK, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_REMOTE_CONTROL_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_COP, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_CHECKERED_TAXI, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_MODEL_T_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_ARMY_JEEP, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_FAST_RACER, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_A_TEAM_VAN, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_WIENERMOBILE, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_BRITISH_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_GOLD_LAMBO, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_RELIANT_ROBIN, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_QUANTUM, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_MOUSE_TRAP_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_APPLE_CAR, ProductType.NonConsumable);
        builder.AddProduct(BUY_CAR_SMART_CAR, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// True only after OnInitialized has stored both objects; a failed initialization leaves it
    /// false.
    /// </summary>
    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// creates a BuyProductID request
    /// </summary>
    /// <param name="modelName">The model name as seen in the asset</param>
    public void BuyCar(string modelName) {
        // Reverse lookup by scanning carMap values: the first product id whose value equals
        // modelName is bought, and an unmatched name does nothing.
        foreach (KeyValuePair<string, string> kp in carMap) {
            if (kp.Value == modelName) {
                BuyProductID(kp.Key);
                break;
            }
        }
    }

    /// <summary>
    /// Starts a purchase only when the store is ready and the product exists and is available,
    /// otherwise it only logs; the result arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId) {
        if (IsInitialized()) {

            Debug.Log("Is initalized");

            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is attempted only on iOS and macOS players through the Apple extension; the
        // callback result is only logged, since restored products arrive through ProcessPurchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Called by Unity IAP when store setup succeeds; from here IsInitialized returns true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Failure only logs, leaving the store uninitialized until a later InitializePurchasing call
    /// succeeds.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Unlocks a skin only when the product id is in carMap and a child with the mapped name exists
    /// under skinAssetsContainer, writing the CAR_SKIN_&lt;name&gt;_UNLOCKED key that PrizeMachine
    /// also reads. Complete is returned on every path, so Unity IAP treats the transaction as
    /// finished even when nothing was unlocked.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {

        // find the purchased product code
        if (carMap.ContainsKey(args.purchasedProduct.definition.id)) {

            if (gm.skinAssetsContainer.transform.Find(carMap[args.purchasedProduct.definition.id]) != null) {
                // Set car status to be unlocked
                PlayerPrefs.SetInt("CAR_SKIN_" + carMap[args.purchasedProduct.definition.id] + "_UNLOCKED", 1);

                // update lock button on selection gui if necessary
                gm.carSelection.UpdateSelectedCarLockStatus();
            } else {
                Debug.Log("Car skin not found in asset container");
            }
        }
        else {
            Debug.Log("Purchased car id \"" + args.purchasedProduct.definition.id + "\" not found");
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Logs the store-specific id rather than the product id.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
