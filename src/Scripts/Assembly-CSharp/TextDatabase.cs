/*
 * Maps string tags to text assets and to style strings through two lists, with lookups by exact
 * tag match.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;


[System.Serializable]
public class TagToTextSet
{
    public string Tag;
    public TextAsset TxtAsset;
}

[System.Serializable]
public class TextStyleSet
{
    public string Tag;
    public string StyleStr;
}

[System.Serializable]
[CreateAssetMenu(fileName = "TextAssetDatabase", menuName = "ScriptableObjects/TextAssetDatabase", order = 1)]
public class TextDatabase : ScriptableObject
{
    public List<TagToTextSet> TaggedAssets = new List<TagToTextSet>();
    public List<TextStyleSet> TaggedStyles = new List<TextStyleSet>();

    public TextAsset GetTaggedTxtAsset(string iTag)
    {
        // A linear scan that returns the first match, so the earlier entry wins on duplicate tags.
        // An unknown tag returns null, and an entry whose Tag is null throws on Equals.
        for(int i = 0; i < TaggedAssets.Count; i++)
        {
            if(TaggedAssets[i].Tag.Equals(iTag))
            {
                return TaggedAssets[i].TxtAsset;
            }
        }

        return null;
    }

    public string GetTaggedStyle(string iStyleTag)
    {
        for (int i = 0; i < TaggedStyles.Count; i++)
        {
            if (TaggedStyles[i].Tag.Equals(iStyleTag))
            {
                return TaggedStyles[i].StyleStr;
            }
        }

        return null;
    }
}
