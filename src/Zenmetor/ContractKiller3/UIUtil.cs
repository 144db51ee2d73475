/*
 * Static helpers for an NGUI interface. One group converts sizes against a virtual screen that is
 * always 1280 units tall. Others convert colours and strings, map enums to localized text and
 * build store icons, adding effect overlays and shared effect materials for evolved weapons. There
 * are also per-character input validators and compact number formatting with K/M/B-style suffixes.
 * The ExecuteAll helpers call a named method by reflection on components across a GameObject tree.
 * The number formatters share the static TempBuffer and clear it on entry, so their calls must not
 * overlap.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Text.RegularExpressions;
using Zenmetor.Localization;
using System.Reflection;
using System.Globalization;

namespace Zenmetor.ContractKiller3
{
    public static class UIUtil
    {
        /// <summary>
        /// UI height in virtual units, whatever the pixel height; the width follows the screen
        /// aspect.
        /// </summary>
        private const float UIRootConstantHeight = 1280f;
        public static readonly StringBuilder TempBuffer = new StringBuilder(256);
        public static readonly string[] ShortExpNames = {"K", "M", "B", "T", "Qd", "Qn", "Sx", "Sp"};
        private static readonly Dictionary<KeyValuePair<PlayerWeaponEffectRef, Color>, Material> StoreIconMaterials = new Dictionary<KeyValuePair<PlayerWeaponEffectRef, Color>, Material>();

        public static float ScreenAspect()
        {
            // The 1f factor forces float division of the two int sizes.
            return Screen.width*1f/Screen.height;
        }
        
        public static float ScreenHeight()
        {
            return UIRootConstantHeight;
        }
        
        public static float ScreenWidth()
        {
            // For example, a 1920x1080 screen has an aspect of about 1.778, which gives about
            // 2275.6 units of width.
            return ScreenHeight() * ScreenAspect();
        }

        public static Vector2 ViewportPointToScreenPoint(Vector2 viewPos)
        {
            // Maps a viewport point in 0..1 to units centred on the screen middle: (0.5, 0.5)
            // gives (0, 0), and (1, 1) gives (half the width, 640).
            return new Vector2(ScreenWidth()*(viewPos.x - 0.5f), ScreenHeight()*(viewPos.y - 0.5f));
        }
        
        public static float PixelsToLocal()
        {
            // Units per pixel; on a 1080-pixel-tall screen this is 1280/1080, about 1.185.
            // LocalToPixels is its reciprocal.
            return ScreenHeight()/Screen.height;
        }

        public static float LocalToPixels()
        {
            return Screen.height/ScreenHeight();
        }

        public static string ToNGUIString(this Color c)
        {
            // Wraps NGUI's hex colour encoding in square brackets, the inline colour tag form NGUI
            // labels read.
            return "[" + NGUIText.EncodeColor(c) + "]";
        }

        public static bool IsColorString(string color)
        {
            // Only the length is checked; the six characters are not checked as hex digits.
            return !string.IsNullOrEmpty(color) && color.Length == 6;
        }

        public static Color ToNGUIColor(this string s)
        {
            return NGUIText.ParseColor(s, 0);
        }

        public static string FormatRankString(int rank)
        {
            // Culture group separators apply, and the final 0 placeholder makes a rank of 0 print
            // as "#0"; 1234567 gives "#1,234,567".
            return string.Format("#{0:#,###,###0}", rank);
        }

        public static Color ColorRGBA255(int r, int g, int b, int a)
        {
            return new Color(r/255f, g/255f, b/255f, a/255f);
        }

        public static string GetLocalizedIconName(this WeaponType type)
        {
            // Weapon types not listed here map to an empty string.
            switch (type)
            {
                case WeaponType.Assault:
                    return  Strings.GetString("LID_ASSAULT_ICON");
                case WeaponType.Sniper:
                    return  Strings.GetString("LID_SNIPER_ICON");
                case WeaponType.Energy:
                    return  Strings.GetString("LID_ENERGY_ICON");
                case WeaponType.Heavy:
                    return  Strings.GetString("LID_HEAVY_ICON");
            }
            return string.Empty;
        }

        public static string GetLocalizedDamageParamName(this DroneWeaponType type)
        {
            switch (type)
            {
                // Minigun and rocket launcher share the damage label; the heal and shield guns get
                // their own.
                case DroneWeaponType.minigun:
                    return  Strings.GetString("LID_DAMAGE");
                case DroneWeaponType.rocket_launcher:
                    return  Strings.GetString("LID_DAMAGE");
                case DroneWeaponType.heal_gun:
                    return  Strings.GetString("LID_HEAL");
                case DroneWeaponType.shield_gun:
                    return  Strings.GetString("LID_SHIELD");
            }
            return string.Empty;
        }

        public static string GetLocalizedName(this ClanState.JoinType type)
        {
            switch (type)
            {
                case ClanState.JoinType.AnyoneCanJoin:
                    return Strings.GetString("LID_ANYONE_CAN_JOIN");
                case ClanState.JoinType.ApplicationOnly:
                    return Strings.GetString("LID_APPLICATION_ONLY");
                case ClanState.JoinType.InviteOnly:
                    return Strings.GetString("LID_INVITE_ONLY");
            }
            return "";
        }

        public static ClanState.JoinType GetJoinTypeFromToggles(UIToggle anyoneCanJoin, UIToggle inviteOnly, UIToggle applicationToggle)
        {
            // Checked in priority order. The application toggle is never read: when neither of the
            // first two is on, ApplicationOnly is returned.
            if (anyoneCanJoin.value) return ClanState.JoinType.AnyoneCanJoin;
            if (inviteOnly.value) return ClanState.JoinType.InviteOnly;
            return ClanState.JoinType.ApplicationOnly;
        }

        public static void SetupJoinTypeToggles(UIToggle anyoneCanJoin, UIToggle inviteOnly,
            UIToggle applicationToggle, ClanState.JoinType joinType)
        {
            // For each of the three join types exactly one toggle ends up on; any other value
            // turns all three off.
            anyoneCanJoin.value = joinType == ClanState.JoinType.AnyoneCanJoin;
            inviteOnly.value = joinType == ClanState.JoinType.InviteOnly;
            applicationToggle.value = joinType == ClanState.JoinType.ApplicationOnly;
        }

        public static void InitItemIconWithStoreItem(StoreItemIcon icon, StoreItemRef storeItem, Action<GameObject> onIconAvailable = null)
        {
            // Weapons and weapon craft parts share the weapon path. The other branches handle
            // league items and traps, and anything else falls through to the default icon.
            if (storeItem.item is PlayerWeaponRef || (storeItem.item is CraftPartRef && (storeItem.item as CraftPartRef).IsWeaponPart()))
            {
                var w = storeItem.item as PlayerWeaponRef;
                if (storeItem.item is CraftPartRef)
                    w = (storeItem.item as CraftPartRef).linkedStoreItems[0].item as PlayerWeaponRef;

                // For an evolved weapon, the effect overlay is added once the icon's GameObject is
                // available, and only then is the caller's callback run. Otherwise the callback
                // goes straight to Init.
                if (Env.play.rules.IsWeaponEvolved(w.id)) 
                {
                    icon.Init(storeItem, go => {
                            ModifyPlayerWeaponStoreIcon(Env.play.GetEvolvedWeaponEffect(), go, icon.gameObject, onIconAvailable);
                        });
                }
                else  
                {
                    icon.Init(storeItem, onIconAvailable);
                }
            }
            else if (storeItem.item is PVPEventLeagueRef)
            {
                icon.Init((storeItem.item as PVPEventLeagueRef).icon_path, onIconAvailable);
            }
            else if (storeItem.item is TrapRef)
            {
                // A trap icon is built from the shared trap prefab and the item's icon pack; its
                // sprites are replaced once it is loaded.
                icon.Init(Env.play.rules.consts.trapIconPrefab, 
                    storeItem.Get_icon_pack_id(), 
                    storeItem.item, 
                    go => {
                        ModifyTrapStoreIcon(storeItem, go, icon, onIconAvailable);
                    });
            }
            else
            {
                icon.Init(storeItem, onIconAvailable); // unknown type load default
            }
        }

        private static void ModifyTrapStoreIcon(StoreItemRef storeItem, GameObject trapGO, StoreItemIcon icon, Action<GameObject> onIconAvailable = null)
        {
            // The search includes inactive children. Every sprite found gets the item's small
            // icon, a size refresh and reset anchors.
            var sprites = icon.GetComponentsInChildren<UISprite>(true);
            
            foreach (var sprite in sprites)
            {
                sprite.SetSpriteAndResize(storeItem.Get_icon_small_path());
                sprite.Invalidate(true);
                sprite.ResetAnchors();
            }
            
            onIconAvailable.InvokeEvent(trapGO);
        }

        public static void ModifyPlayerWeaponStoreIcon(PlayerWeaponEffectRef effect, GameObject parentGO, GameObject icon, Action<GameObject> onFinish = null, 
			bool full = true, float scaleCoeff = 1f)
        {
            // With a null effect it returns before onFinish is invoked.
            if (effect == null) return;
            Color color = NGUIText.ParseColor(effect.effectColor, 0);
            ApplyStoreIconShaderEffect(effect, color, icon);

            // The background prefab goes under parentGO and is scaled by scaleCoeff. The coloured
            // background is added only when full is true.
            if (!string.IsNullOrEmpty(effect.siBGPrefab))
            {
                GameObject effectBG = Utils.LoadAndInstantiate(effect.siBGPrefab);
                Utils.PlaceUnder(effectBG, parentGO.transform);
                effectBG.transform.localScale *= scaleCoeff;
            }

            if (full && !string.IsNullOrEmpty(effect.siBGColoredPrefab))
            {
                GameObject effectBGColored = Utils.LoadAndInstantiate(effect.siBGColoredPrefab);
                Utils.PlaceUnder(effectBGColored, parentGO.transform);
				effectBGColored.transform.localScale *= scaleCoeff;
                UIWidget[] widgets = effectBGColored.GetComponentsInChildren<UIWidget>(true);
                foreach (var widget in widgets)
                {
                    // Widgets take the effect's RGB but keep their own alpha.
                    widget.color = new Color(color.r, color.g, color.b, widget.color.a);
                }
            }
            onFinish.InvokeEvent(parentGO);
        }

        public static void ApplyStoreIconShaderEffect(PlayerWeaponEffectRef effect, Color color, GameObject icon)
        {
            // An effect with no shader name leaves the icon's textures unchanged.
            if (!string.IsNullOrEmpty(effect.storeIconShader))
            {
                // One material per effect and colour, made on first use and shared by every
                // UITexture of the icons that use it.
                var materialKey = new KeyValuePair<PlayerWeaponEffectRef, Color>(effect, color);
                Material effectMaterial;
                if (!StoreIconMaterials.TryGetValue(materialKey, out effectMaterial))
                {
                    // The colour and float parameters are written only when the material is
                    // created. Later calls with the same key reuse it as it was first set up.
                    effectMaterial = new Material(Shader.Find(effect.storeIconShader));
                    effectMaterial.SetColor("_EffectColor", color);
                    foreach (var keyValuePair in effect.siShaderFloatParametersAndValues)
                    {
                        effectMaterial.SetFloat(keyValuePair.Key, keyValuePair.Value);
                    }
                    StoreIconMaterials.Add(materialKey, effectMaterial);
                }
                UITexture[] textures = icon.GetComponentsInChildren<UITexture>(true);

                foreach (var texture in textures)
                {
                   texture.material = effectMaterial;
                }
            }
        }

        public static string ToStringStyle1(this TimeSpan date)
        {
            if (date.Ticks <= 0)
                return "00:00:00";
            // Hours are total hours and are not wrapped at 24: 1 day, 2 h, 3 min, 4 s gives
            // "26:03:04". Zero or negative spans return the fixed string above.
            return string.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.FloorToInt((float) date.TotalHours), date.Minutes, date.Seconds);
        }

        //Включает или выключает все UIButton на данном объекте
        public static void SetEnableUIButtons(bool enable, GameObject go)
        {
            // GetComponents looks only at go itself, not its children; the same holds for
            // EnableUIButtonsImplicit and SetUIButtonState.
            UIButton[] btns = go.GetComponents<UIButton>();
            foreach (var btn in btns)
            {
                btn.SetEnabled(enable);
            }
        }

        public static void EnableUIButtonsImplicit(bool enable, GameObject go)
        {
            UIButton[] btns = go.GetComponents<UIButton>();
            foreach (var btn in btns)
            {
                btn.SetEnabledImplicit(enable);
            }
        }

        public static bool IsChinaSpecific()
        {
            // When this is true, the localized and name validators below drop their ASCII-only
            // restriction.
            return Env.props.SKU.Runtime.UISpecialLocalizationMode == SKUSettings.UISpecialLocalizationMode.CHINA;
        }

        /// <summary>
        /// These validators take NGUI's (text, pos, ch) form; returning '\x0000' drops the typed
        /// character. This one upper-cases the character with the current culture. It rejects
        /// quotes and backslash and keeps only printable ASCII.
        /// </summary>
        public static char InputValidationTextASCIIUpperCaseSafe(string text, int pos, char ch)
        {
            ch = Char.ToUpper(ch, System.Globalization.CultureInfo.CurrentCulture);
            
            if (ch == '\'' || ch == '\"' || ch == '\\')
                return '\x0000';

            if (IsASCIITextCharacter(ch))
                return ch;

            return '\x0000';
        }

        /// <summary>
        /// Unlike the ASCII variant, this accepts any non-control character, non-ASCII letters
        /// included.
        /// </summary>
        public static char InputValidationTextUpperCaseSafe(string text, int pos, char ch)
        {
            ch = Char.ToUpper(ch, System.Globalization.CultureInfo.CurrentCulture);
            if (Char.IsControl(ch))
                return '\x0000';

            if (ch == '\'' || ch == '\"' || ch == '\\')
                return '\x0000';

            return ch;
        }

        public static char InputValidationTextUpperCaseLocalizedSafe(string text, int pos, char ch)
        {
            ch = Char.ToUpper(ch, System.Globalization.CultureInfo.CurrentCulture);
            if (Char.IsControl(ch))
                return '\x0000';

            if (ch == '\'' || ch == '\"' || ch == '\\')
                return '\x0000';

            // Outside China mode, characters are limited to the ASCII set.
            if (!IsChinaSpecific() && IsASCIITextCharacter(ch) == false)
                return '\x0000';

            return ch;
        }

        /// <summary>
        /// The limit counts the UTF-8 bytes of the existing text, not characters. With maxLength
        /// 16, eight two-byte characters already reach it and further input is dropped. The
        /// character is not upper-cased here.
        /// </summary>
        public static char InputValidationTextWithLength(string text, int pos, char ch, int maxLength)
        {
            if (Char.IsControl(ch))
                return '\x0000';

            if (ch == '\'' || ch == '\"' || ch == '\\')
                return '\x0000';

            int count = System.Text.Encoding.UTF8.GetByteCount(text);
            if (count >= maxLength)
                return '\x0000';

            return ch;
        }

        public static bool IsASCIITextCharacter(char ch)
        {
            // Accepts space (0x20) through tilde (0x7E) except the underscore.
            if (' ' <= ch && ch <= '~' && ch != '_') 
                return true;

             return false;
        }

        public static char InputValidationClanName(string text, int pos, char ch)
        {			
            // Clan names and nicknames share one rule. The single character must pass
            // AcceptableNameString and is then upper-cased.
            return AcceptableNameString(ch.ToString()) ? Char.ToUpper(ch, System.Globalization.CultureInfo.CurrentCulture) : '\x0000';
        }

        public static char InputValidationBragMessage(string text, int pos, char ch)
        {
            // Allows word characters, space and . , ! ? only; the case is left as typed.
            return !Regex.IsMatch(ch.ToString(), @"^[\w \.\,\!\?]+$") ? '\x0000' : ch;
        }

        public static char InputValidationNickName(string text, int pos, char ch)
        {
            return AcceptableNameString(ch.ToString()) ? Char.ToUpper(ch, System.Globalization.CultureInfo.CurrentCulture) : '\x0000';
        }

        public static bool AcceptableNameString(string str)
        {
            // \w also matches the underscore, and the ASCII test excludes it. So outside China
            // mode only ASCII letters and digits pass, while China mode allows any Unicode word
            // character. An empty string never matches.
            if (!IsChinaSpecific())
            {
                for (var i = 0; i < str.Length; ++i)
                {
                    if (!IsASCIITextCharacter(str[i]))
                    {
                        return false;
                    }
                }
            }

            return Regex.IsMatch(str, @"^\w+$");
        }

        public static string SanitizePlus(this string input)
        {
            // Only the exact string "+0" is changed.
            return input=="+0" ? "0" : input;
        }

        public static string ToShortStringEx(this double number, bool prefixPlus= false, bool twodigits = false, bool perCentRelative = false)
        {
            TempBuffer.Length = 0;

            if (perCentRelative)
            {
                // In percent mode 0.153 becomes 15.3 and prints as "15.3%", or "+15.3%" with
                // prefixPlus; percent values never get a suffix.
                number *= 100;
            }

            if (prefixPlus && number>=0)
            {
                TempBuffer.Append("+");
            }

            if (perCentRelative)
            {
                return TempBuffer.AppendFormat("{0:0.##}%", number).ToString();
            }

            if (Math.Abs(number) < 10000)
            {
                return TempBuffer.AppendFormat("{0:0.##}", number).ToString();
            }

            // The exponent is the whole number of thousands powers in the magnitude: 1234567 gives
            // 2, so the output is "1.23M". The mantissa keeps the sign of the number.
            int expPos = (int)(Math.Log(Math.Abs(number))/Math.Log(1000));
            TempBuffer
                .AppendFormat("{0:#,##.##}", number/Math.Pow(1000, expPos));

            if (expPos >= 1)
            {
                TempBuffer.Append(ShortExpNames[expPos - 1]);
            }

            return TempBuffer.ToString();
        }


        public static string ToShortString(this double number)
        {
            TempBuffer.Length = 0;

            if (Math.Abs(number) < 10000)
            {
                // Below 10,000 the value is printed whole with group separators, for example
                // 1234.5 gives "1,235".
                return number.ToString("n0");
            }

            // The sign is written first so the logarithms below work on a positive value.
            if (number < 0)
            {
                TempBuffer.Append("-");
                number = -number;
            }

            int expPos = (int)(Math.Log(number) / Math.Log(1000));
            // The mantissa is rounded to two decimals and the number rebuilt. The exponent is then
            // counted again, so a mantissa that rounds up to 1000 moves to the next suffix:
            // 999,999 prints as "1M", not "1,000K".
            double mantissa = Math.Round(number/Math.Pow(1000, expPos), 2, MidpointRounding.AwayFromZero);

            number = mantissa*Math.Pow(1000, expPos);

            expPos = (int)(Math.Log(number)/Math.Log(1000));
            TempBuffer
                .AppendFormat("{0:#,##.##}", number/Math.Pow(1000, expPos));

            if (expPos >= 1)
            {                
                TempBuffer.Append(ShortExpNames[expPos - 1]);
            }
            
            return TempBuffer.ToString();
        }
        
        public static string ToShortString(this int number)
        {
            return ToShortString((double) number);
        }
        
        public static string ToShortStringOrUncommonZero(this int number, string zero)
        {
            // Zero and negative values give the caller's placeholder string instead of a number.
            return number > 0 ? number.ToShortString() : zero;
        }

        public static string ToShortStringOrUncommonZero(this long number, string zero)
        {
            return number > 0 ? number.ToShortString() : zero;
        }

        public static string ToShortString(this long number)
        {
            return ToShortString((double) number);
        }

        public static string ToShortString(this float number)
        {
            return ToShortString((double) number);
        }
        

        public static void SetUIButtonState(GameObject go, UIButtonColor.State state)
        {
            UIButton[] btns = go.GetComponents<UIButton>();
            foreach (var btn in btns)
            {
                btn.SetState(state, true);
            }
        }

        public static string GetFuncName(object obj, string method)
        {
            if (obj == null) return "<null>";
            string type = obj.GetType().ToString();
            // Only the part after the last '/' in the type name is kept. An empty method name
            // returns the type alone.
            int lastSlash = type.LastIndexOf('/');
            if (lastSlash > 0) type = type.Substring(lastSlash + 1);
            return string.IsNullOrEmpty(method) ? type : (type + '/' + method);
        }

        public static MethodInfo Execute<T>(MethodInfo method, GameObject go, string funcName, object value = null) where T : Component
        {
            // With no method given, the method is looked up by name on the runtime type of the
            // first component found. Public and non-public instance methods both qualify. It is
            // then invoked on every T on go.
            T[] comps = go.GetComponents<T>();
            if (method == null && comps.Length > 0)
            {
                T first = comps[0];
                method = first.GetType().GetMethod(funcName, BindingFlags.Instance |
                                                              BindingFlags.Public | BindingFlags.NonPublic);
            }

            if (method != null)
            {
                // A null value means the method is called with no arguments, so null itself can't
                // be passed as an argument.
                object[] param = (value != null) ? new object[] {value} : null;
                foreach (T comp in comps)
                {
                    try
                    {
                        method.Invoke(comp, param);
                    }
                    catch (TargetException)
                    {
                        // A cached method from another component type throws TargetException. The
                        // call is then repeated here with a fresh lookup on this object's own
                        // components.
                        Execute<T>(null, go, funcName, value);
                    }
                }
            }
            // Returns the method used, or null when none was found. ExecuteAll passes it down so
            // each child reuses the lookup.
            return method;
        }

        public static void ExecuteAll<T>(GameObject root, string funcName, MethodInfo method, object value = null)
            where T : Component
        {
            // The walk is depth-first: a parent runs before its children, and each child gets the
            // method found so far.
            method = Execute<T>(method, root, funcName, value);
            Transform trans = root.transform;
            for (int i = 0, imax = trans.childCount; i < imax; ++i)
            {
                ExecuteAll<T>(trans.GetChild(i).gameObject, funcName, method, value);
            }
        }

        public static void ExecuteAll<T>(GameObject root, string funcName, object value = null) where T : Component
        {
            ExecuteAll<T>(root, funcName, null, value);
        }

        public static void MarkAsChangedAllWidgets(GameObject root)
        {
            ExecuteAll<UIWidget>(root, "MarkAsChanged");
        }

        public static void SetButtonEnabled(this UIButton button, bool value)
        {
            Collider collider = button.collider;
            if (collider != null) collider.enabled = false;
            button.isEnabled = value;
        }

        public static void ImmediatelyCreateDrawCalls(GameObject root, bool callOnStart)
        {
            // Runs the widget and panel update steps now instead of waiting for the next frame.
            // Widgets are invalidated, optionally started and updated before the panels run Update
            // and LateUpdate, so the panels build from current widget data.
            ExecuteAll<UIWidget>(root, "Invalidate", false);
            if (callOnStart)
                ExecuteAll<UIWidget>(root, "OnStart");
            ExecuteAll<UIWidget>(root, "Update");
            ExecuteAll<UIPanel>(root, "Update");
            ExecuteAll<UIPanel>(root, "LateUpdate");
        }

		public static void UpdateScrollAndGrid(UIScrollView scroll, UIGrid grid)
		{
		    // Grid repositioning and scroll reset run with the object active; its own active flag
		    // is then restored.
		    bool activeState = scroll.gameObject.activeSelf;
			scroll.gameObject.SetActive(true);
			grid.Reposition();
			scroll.ResetPosition();
			scroll.gameObject.SetActive(activeState);
		}
    }
}
