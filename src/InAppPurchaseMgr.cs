/*
 * Handles Android billing for Sapphire premium products. Init registers product IDs and billing
 * event handlers and connects; once setup finishes and product details arrive, the state becomes
 * Ready. Purchase and Reissue store a receiver and a mode, the billing callbacks send the purchase
 * data to the game server, and OnPurchased calls the receiver, then either consumes the product
 * (Purchase) or returns to Ready. Product IDs are a fixed prefix followed by the shop index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
	public class InAppPurchaseMgr
	{
		private const string prefix = "com.mivafen.ire.";
		private enum Process
		{
			None = 0,
			Ready,
			Purchase,
			Reissue,
		}

		/// <summary>
		/// Init acts only while the state is None.
		/// </summary>
		private Process curProcess = Process.None;

		public InAppPurchaseMgr()
		{
		}

		public void Init(string store_key)
		{
			if (curProcess != Process.None) return;

			List<SDataPremiumShop> sdatas = SystemDataMgr.Instance.PremiumMgr.GetPremiumsByTradeType(BMNet.TradeType.Sapphire);
			foreach (SDataPremiumShop data in sdatas)
			{
				AndroidInAppPurchaseManager.Client.AddProduct(IndexToPID(data.Index));
			}

			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			// With an empty key there is no connection, so the state never reaches Ready.
			if (store_key != string.Empty)
			{
				AndroidInAppPurchaseManager.Client.Connect(store_key);
			}
			// The premium data is cleared only after its product IDs have been registered.
			SystemDataMgr.Instance.PremiumMgr.Clear();
		}

		/// <summary>
		/// Example: index 12 becomes the prefix followed by "12". PIDToIndex reverses this by
		/// removing the prefix.
		/// </summary>
		private string IndexToPID(int index)
		{
			return Util.AppendString(prefix, index);
		}

		public string PIDToIndex(string pid)
		{
			return pid.Replace(prefix, String.Empty);
		}

		System.Action<BMNet.Res_InAppPurchase> onSuccessPurchase = null;
		/// <summary>
		/// Only one receiver is held at a time; a new call replaces any pending one.
		/// </summary>
		public void Purchase(int index, System.Action<BMNet.Res_InAppPurchase> receiver)
		{
			onSuccessPurchase = receiver;
			curProcess = Process.Purchase;
			AndroidInAppPurchaseManager.Client.Purchase(IndexToPID(index));
		}

		void SendPurchase(string index, string message_json, string receipt, string signature)
		{
			WebController.Instance.SendPurchase(GetDeviceType(), index, message_json, receipt, signature, OnPurchased);
		}

		/// <summary>
		/// An empty SKU leaves the receiver pending. In Purchase mode the SKU is converted with
		/// Convert.ToInt32, which throws on non-numeric text, and the product is consumed; Reissue
		/// returns to Ready.
		/// </summary>
		private void OnPurchased(object data)
		{
			BMNet.Res_InAppPurchase resdata = data as BMNet.Res_InAppPurchase;
			if (resdata.SKU != String.Empty)
			{
				if (CampMgr.Instance != null)
				{
					CampMgr.Instance.SetPlayerData();
				}

				if (onSuccessPurchase != null)
				{
					onSuccessPurchase(resdata);
					onSuccessPurchase = null;

					if (curProcess == Process.Purchase)
					{
						int index = Convert.ToInt32(resdata.SKU);
						AndroidInAppPurchaseManager.Client.Consume(IndexToPID(index));
					}
					else
					{
						SetReady();
					}
				}
			}
		}

		public void SetReady()
		{
			onSuccessPurchase = null;
			curProcess = Process.Ready;
		}

		public BMNet.DeviceType GetDeviceType()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					{
						return BMNet.DeviceType.Android;
					}
				case RuntimePlatform.IPhonePlayer:
					{
						return BMNet.DeviceType.IOS;
					}
				default:
					{
						return BMNet.DeviceType.Windows;
					}
			}
		}

		public string GetLocalizedPrice(int index)
		{
			GoogleProductTemplate pd = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(IndexToPID(index));
			if (pd != null)
			{
				return string.Concat(Util.GetCurrencySymbol(pd.PriceCurrencyCode), pd.Price);
			}
			return String.Empty;
		}

		public void Reissue(int index, System.Action<BMNet.Res_InAppPurchase> receiver)
		{
			onSuccessPurchase = receiver;
			curProcess = Process.Reissue;
			AndroidInAppPurchaseManager.Client.Consume(IndexToPID(index));
		}

		/// <summary>
		/// On success the purchase JSON and signature go to the server with an empty receipt, and
		/// the purchase is also reported when its premium data is found. A failure resets to Ready.
		/// </summary>
		void OnProductPurchased(BillingResult result)
		{
			if (result.IsSuccess)
			{
				String index = PIDToIndex(result.Purchase.SKU);
				SendPurchase(index, result.Purchase.OriginalJson, String.Empty, result.Purchase.Signature);

				var premiumData = SystemDataMgr.Instance.PremiumMgr.Find(index);
				if (premiumData != null)
				{
					GameCore.Send_Purchase(result.Purchase.SKU, result.Purchase.OrderId, premiumData);
				}
			}
			else
			{
				SetReady();
			}
		}

		/// <summary>
		/// In Reissue the consumed purchase is sent to the server; in Purchase, consumption ends
		/// the cycle. Any failure resets to Ready.
		/// </summary>
		void OnProductConsumed(BillingResult result)
		{
			if (result.IsSuccess)
			{
				switch (curProcess)
				{
					case Process.Reissue:
						{
							String index = PIDToIndex(result.Purchase.SKU);
							SendPurchase(index, result.Purchase.OriginalJson, String.Empty, result.Purchase.Signature);
						}
						break;
					case Process.Purchase:
						{
							SetReady();

						}
						break;
				}
			}
			else
			{
				SetReady();
			}
		}

        /// <summary>
        /// One-shot handler: it unsubscribes itself, then requests product details and listens for
        /// the result.
        /// </summary>
        void OnBillingConnected(BillingResult result)
		{
			AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		}

		/// <summary>
		/// Passes the inventory's current purchase list to the receiver synchronously.
		/// </summary>
		public void RetrieveProducts(Action<List<GooglePurchaseTemplate>> receiver)
		{
			if (receiver != null)
			{
				receiver(AndroidInAppPurchaseManager.Client.Inventory.Purchases);
			}
		}

		/// <summary>
		/// Also one-shot; Ready is set only when product retrieval succeeds.
		/// </summary>
		void OnRetrieveProductsFinised(BillingResult result)
		{
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
			if (result.IsSuccess)
			{
				SetReady();
			}
		}
	}
}
