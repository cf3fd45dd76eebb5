/*
 * Reports an in-app purchase to AppsFlyer. It sets the currency code and customer user ID, builds
 * event parameters from the product's metadata, and hands their values to a static TrackInapp
 * method on the current Android activity through JNI. Start keeps the object alive across scene
 * loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;


public class LanleRoAppsFlyer : MonoBehaviour
{
				void Start ()
				{
					DontDestroyOnLoad(this.gameObject);
				}

				public void TrackInapp (Product product)
				{
					AppsFlyer.setCurrencyCode (product.metadata.isoCurrencyCode);
					AppsFlyer.setCustomerUserID(Singleton<GameContext>.Instance.GetUserCode());
					Dictionary <string, string> purparams = new Dictionary <string,string> ();
					purparams.Add ("af_currency", product.metadata.isoCurrencyCode);
					// The decimal price is narrowed to float before being turned into text.
					purparams.Add ("af_revenue", (((float)product.metadata.localizedPrice)).ToString ());
					purparams.Add ("af_content_id", product.definition.storeSpecificId);
					purparams.Add ("af_quantity", "1");

					// AndroidTrack
					using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
						using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
							// The values are passed as strings in this order: content id,
							// currency, revenue, quantity.
							jo.CallStatic("TrackInapp", purparams["af_content_id"], purparams["af_currency"], purparams["af_revenue"], purparams["af_quantity"]);
						}
					}

				}
}
