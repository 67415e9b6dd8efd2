using Five;
using UnityEngine;

namespace Water
{
	/// <summary>
	/// One entry of the cosmetics catalogue (see Cosmetics). Its price may be overridden by the
	/// remote var "&lt;id&gt;.price" of its collection: remoteVarsCollection for a seasonal pack,
	/// else "cosmetics".
	/// </summary>
	public class CosmeticItem
	{
		public const string DefaultRemoteVarsCollection = "cosmetics";

		public string id;
		public int price;
		public bool isLimited;
		public string remoteVarsCollection;
		public string bundleName;

		private string RemoteVarsCollection
		{
			get
			{
				return string.IsNullOrEmpty(remoteVarsCollection) ? DefaultRemoteVarsCollection : remoteVarsCollection;
			}
		}

		/// <summary>
		/// Registers the catalogue price as the remote var's default.
		/// </summary>
		public void SetupRemoteVars()
		{
			RemoteVars.Add(RemoteVarsCollection, id + ".price", price);
		}

		public int GetPrice()
		{
			return RemoteVars.Get<int>(RemoteVarsCollection, id + ".price");
		}
	}

	public class CosmeticWater : CosmeticItem
	{
		public Color color;
	}

	public class CosmeticGlass : CosmeticItem
	{
		public Color color;
		public string resourcesName;
		public string faceSad;
		public string faceHappy;
		public string faceExcited;

		public Sprite LoadGlassSprite()
		{
			return Resources.Load<Sprite>(AppController.ResourcesCosmeticsGlassPath + resourcesName);
		}

		public Sprite LoadFaceHappySprite()
		{
			return Resources.Load<Sprite>(AppController.ResourcesCosmeticsFacePath + faceHappy);
		}
	}

	public class CosmeticPencil : CosmeticItem
	{
		public string resourcesName;
		public Color inkColor;

		public Sprite LoadSprite()
		{
			return Resources.Load<Sprite>(AppController.ResourcesCosmeticsPencilPath + resourcesName);
		}
	}
}
