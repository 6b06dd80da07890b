#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public class CreateTextItemDatabase
{
	public static TextItemDataBaseList asset;

#if UNITY_EDITOR
	[MenuItem("Database/Create TextItemDatabase")]
	public static void create()
	{
		asset = ScriptableObject.CreateInstance<TextItemDataBaseList> ();
		AssetDatabase.CreateAsset (asset, "Assets/Resources/Databases/TextItemDatabase.asset");
		AssetDatabase.SaveAssets ();
	}
#endif
}
