using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Play the specified sound effect when the OnClick event occurs (or when the widget is pressed).
	/// </summary>

	[AddComponentMenu("NGUI/Interaction/Button Sound")]
	public class UIButtonSound : MonoBehaviour
	{

		/// <summary>
		/// Store has no explicit value and follows Claim as 7.
		/// </summary>
		public enum ButtonSound
		{
			Default = 0,
			Buy = 1,
			Ok = 2,
            BottomCategory = 3,
            Back = 4,
			Upgrade = 5,
			Claim = 6,
			Store
		}

        /// <summary>
        /// Every ButtonSound must have an entry here, or PlaySound throws KeyNotFoundException.
        /// </summary>
        static Dictionary<ButtonSound, string> SoundParamNames = new Dictionary<ButtonSound, string>()
		{
			{ ButtonSound.Default, "button_default_sound" },
			{ ButtonSound.Buy, "button_buy" },
			{ ButtonSound.Ok, "button_ok" },
            { ButtonSound.BottomCategory, "button_bottom_bar" },
            { ButtonSound.Back, "button_back" },
			{ ButtonSound.Upgrade, "button_upgrade" },
			{ ButtonSound.Claim, "mystery_box_acclaim" },
			{ ButtonSound.Store, "button_store" }
		};

		public enum EventHandler
		{
			OnPress,
			OnClick,
		}

		public ButtonSound type;
		public EventHandler handler;

		// Called by UIButtonMessage, UIEventTrigger, UITooltip, UIDragObject, UICamera
		// NOTE: If you plan on enabling / disabling this script, and don't see sound being made, remove the "if" from this function.
		void OnPress (bool isPressed)
		{
			if (enabled)
			{
				// Plays on press-down only, never on release.
				if (isPressed && handler == EventHandler.OnPress)
				{
					PlaySound(type);
				}
			}
		}


        void OnClick()
        {
            if (enabled && handler == EventHandler.OnClick)
			{
				PlaySound(type);
			}
        }

		static public void PlaySound(ButtonSound sound)
		{
			var soundName = SoundParamNames[sound];

			// Sound plays only when the environment runs without asset bundles, or when the
			// initial DLC pack is ready. Otherwise the call does nothing.
			if ((Env.flags.Has(EnvFlags.EnvRunning) && !Env.props.UseAssetBundles ) || ((Env.dlc != null)&&(Env.dlc.dlc != null)&&(Env.dlc.dlc.InitialPackReady)))
			{
				Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundName).Play();
			}
		}
	}
}
