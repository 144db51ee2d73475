using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The look of evolved weapons: a colour, background prefabs for the store icon (si) and the
	/// HUD icon (hi), and shaders with their float parameters for the store icon, the scope model
	/// (sm) and the weapon model (m). An empty shader or prefab leaves that part as it is.
	/// </summary>
	public class PlayerWeaponEffectRef : EntityRef
	{
		/// <summary>
		/// Hex colour, e.g. "ff8000".
		/// </summary>
		public string effectColor;

		public string siBGPrefab;
		public string siBGColoredPrefab;
		public string hiBGPrefab;
		public string hiBGColoredPrefab;

		public string storeIconShader;
		public string scopeModelShader;
		public string modelShader;

		public Dictionary<string, float> siShaderFloatParametersAndValues = new Dictionary<string, float>();
		public Dictionary<string, float> smShaderFloatParametersAndValues = new Dictionary<string, float>();
		public Dictionary<string, float> mShaderFloatParametersAndValues = new Dictionary<string, float>();
	}
}
