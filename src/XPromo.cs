/*
 * A single shared record of the cross-promoted game's button name, URL, title, studio, sprite,
 * message and analytics tag, with an onUpdatedInfo event.
 */
using System;
using UnityEngine;

// Cross-promotion shown on the splash screen (placeholder values).
public class XPromo
{
	public static XPromo instance = new XPromo();

	public string xPromoButtonName = "XPromoButton";
	public string xPromotionURL = "https://example.com/xpromo";
	public string xPromoGame = "Example Game";
	public string xPromoStudio = "Example Studio";
	public Sprite xPromoSprite = null;
	public string xPromoCustomMessage = null;
	public string xPromoAnalyticsStr = "xpromo_example";

	public event Action onUpdatedInfo;
}
