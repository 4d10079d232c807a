using System;
using System.Collections;
using System.Collections.Generic;

namespace CommonUtils
{
	///<summary>
	/// Grunnklasse for brukeroppsett: innstillinger gruppert i seksjoner (ett vindu eller en modul
	/// hver, f.eks. "main", "grafikk") og katalogstier etter nøkkel. Subklassen lagrer og henter
	/// settings og paths (binært serialisert) og nullstiller OppsettEndret når det er lagret.
	///</summary>
	[Serializable]
	public class OppsettB
	{
		///<summary>Programmets navn, som oppsettet hører til</summary>
		protected string appName;

		///<summary>Katalogstier etter nøkkel; tom til subklassen fyller den</summary>
		public Dictionary<string, string> paths = new Dictionary<string, string>();

		///<summary>Innstillinger: seksjon → (nøkkel → verdi)</summary>
		public Dictionary<string, Hashtable> settings = new Dictionary<string, Hashtable>();

		///<summary>Sann når oppsettet er endret siden det sist ble lagret eller hentet</summary>
		public bool OppsettEndret = false;

		public OppsettB(string appName)
		{
			this.appName = appName;
		}

		#region Innstillinger
		///<summary>Setter (eller erstatter) verdien for nøkkelen i seksjonen</summary>
		public void AddSetting(string section, string key, object value)
		{
			if (!settings.TryGetValue(section, out Hashtable h))
			{
				h = new Hashtable();
				settings.Add(section, h);
			}
			h[key] = value;
			OppsettEndret = true;
		}

		///<summary>Lagret verdi, eller def når seksjonen eller nøkkelen mangler</summary>
		public object GetSetting(string section, string key, object def)
		{
			if (settings.TryGetValue(section, out Hashtable h) && h.ContainsKey(key))
				return h[key];
			return def;
		}

		///<summary>Lagret verdi som bool, eller def når den mangler eller ikke er en bool</summary>
		public bool GetSettingB(string section, string key, bool def)
		{
			object v = GetSetting(section, key, def);
			try { return Convert.ToBoolean(v); }
			catch (Exception) { return def; }
		}

		///<summary>Lagret verdi som heltall, eller def når den mangler eller ikke er et tall</summary>
		public int GetSettingI(string section, string key, int def)
		{
			object v = GetSetting(section, key, def);
			try { return Convert.ToInt32(v); }
			catch (Exception) { return def; }
		}

		///<summary>Lagret verdi som tekst, eller def når den mangler</summary>
		public string GetSettingS(string section, string key, string def)
		{
			object v = GetSetting(section, key, def);
			return v == null ? null : Convert.ToString(v);
		}

		///<summary>Fjerner én nøkkel fra seksjonen</summary>
		public void ClearSetting(string section, string key)
		{
			if (settings.TryGetValue(section, out Hashtable h) && h.ContainsKey(key))
			{
				h.Remove(key);
				OppsettEndret = true;
			}
		}

		///<summary>Fjerner alle innstillingene i en seksjon (ett vindu/en modul)</summary>
		public void ClearModuleSettings(string section)
		{
			if (settings.Remove(section)) OppsettEndret = true;
		}

		///<summary>Fjerner alle innstillinger (ikke katalogstiene)</summary>
		public void ClearSettings()
		{
			settings.Clear();
			OppsettEndret = true;
		}
		#endregion

		#region Kataloger
		///<summary>Katalogen for nøkkelen, "" når den ikke er satt</summary>
		public string GetPath(string key)
		{
			if (key != null && paths.TryGetValue(key, out string p) && p != null) return p;
			return "";
		}
		#endregion
	}
}
