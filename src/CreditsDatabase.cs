/*
 * Stores credits lines, each with a format value and text, behind a shared instance loaded once
 * and cached. Rows come in through BaseDatabase loading, and the text is normalised with
 * CleanupText.
 */
using System;
using LitJson;
using UnityEngine;

// ========================================================================== //

public class CreditsDatabase : BaseDatabase<CreditsDatabase, CreditsData>
{
    const string AssetName = "CreditsDatabase";
    const string MenuName = "This is the Police/Data/Credits Database...";

    static public CreditsDatabase Instance
    {
        get
        {
            if ( instance == null )
                instance = DataAssetManager.LoadOrCreateDataAsset <CreditsDatabase>(AssetName);
            return instance;
        }
    }
    static CreditsDatabase instance;
}

// ========================================================================== //

[Serializable]
public class CreditsData : BaseData
{
    public CreditsFormats Format;
    public string Text;

    protected override void LoadFromJson( JsonData data )
    {
        // The "type" column selects the format. If the column is missing or invalid, Format keeps
        // its default.
        TryParseEnum( data, "type", out Format );
        data.TryGetValue( "text", out Text );
        // Quotes, dashes and ellipses are normalised and the text is trimmed.
        Text = CleanupText( Text );
    }
}
