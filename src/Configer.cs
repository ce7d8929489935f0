/*
 * Holds global skin and item lookup tables keyed by ID, reached through the static only reference
 * set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MyCode
{
			/// <summary>
            ///物品信息
            /// </summary>
            public class Configer : SerializedMonoBehaviour
			{
				public static Configer only;
				[LabelText("所有物品信息")]
				[Tooltip("<item ID,iteminfo>")]
				public  Dictionary<uint, SkinInfo> AllSkinConfig;
				public Dictionary<uint, ItemInfo> ItemsConfig;
				private void Awake()
				{
					only = this;
					// Replaces anything serialized into AllSkinConfig with an empty table;
					// ItemsConfig keeps its serialized contents.
					AllSkinConfig = new Dictionary<uint, SkinInfo>();
				}
				

			}

}
