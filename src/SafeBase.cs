/*
 * Maps every Safe.Type to its sprite name in the UI spritesheet; RewardPopup looks safe reward
 * icons up here.
 */
using System.Collections.Generic;

public static class SafeBase {

	// Sprite name (Spritesheet UI) per safe type.
	public static IDictionary<Safe.Type, string> Icons = new Dictionary<Safe.Type, string> {
		{ Safe.Type.None, "safe_none" },
		{ Safe.Type.Regular, "safe_regular" },
		{ Safe.Type.Reinforced, "safe_reinforced" },
		{ Safe.Type.Titanium, "safe_titanium" },
		{ Safe.Type.Golden, "safe_golden" },
		{ Safe.Type.Skull, "safe_skull" },
		{ Safe.Type.Emerald, "safe_emerald" }
	};
}
