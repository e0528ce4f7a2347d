// Stand-in for Registry, the handheld's registry library, which no registry serves. It hands the
// work on to Microsoft.Win32.Registry, which Mono keeps in the user's home.
using System;
using Microsoft.Win32;

namespace Registry
{
	public class Registry
	{
		private RegistryKey root = Microsoft.Win32.Registry.CurrentUser;

		/// <summary>
		/// hKey is a root key's number, such as 2147483649 for HKEY_CURRENT_USER.
		/// </summary>
		public void RootKey(uint hKey)
		{
			root = RegistryKey.OpenBaseKey((RegistryHive)(int)hKey, RegistryView.Default);
		}

		/// <summary>
		/// Fails while the key does not exist; a missing value gives null.
		/// </summary>
		public object GetValue(string key, string name)
		{
			using (RegistryKey subKey = root.OpenSubKey(key))
			{
				if (subKey == null)
					throw new ArgumentException("Registry key not found: " + key);
				return subKey.GetValue(name);
			}
		}

		public void SetStringValue(string key, string name, string value)
		{
			using (RegistryKey subKey = root.OpenSubKey(key, true))
				subKey.SetValue(name, value, RegistryValueKind.String);
		}

		public void CreateSubKey(string parent, string key)
		{
			root.CreateSubKey(parent == "" ? key : parent + "\\" + key).Close();
		}
	}
}
