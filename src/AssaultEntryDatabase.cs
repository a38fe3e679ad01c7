/*
 * Stores assault entries read from sheet rows, each carrying three slots and three informants,
 * behind a shared instance that is loaded once and then cached. GetEntries picks entries by Id
 * prefix. The static helpers build text-key and portrait asset names by appending a tag and an
 * index to an id. AssaultEntryData.LoadFromJson numbers slots and informants 1 to 3, and the sheet
 * column names follow that numbering.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// ========================================================================== //

[Serializable]
public class AssaultEntryDatabase : BaseDatabase<AssaultEntryDatabase, AssaultEntryData>
{
    const string AssetName = "AssaultEntryDatabase";
    const string MenuName = "This is the Police/Data/AssaultEntry Database...";

    /// <summary>
    /// The first access loads the stored asset, or creates an empty instance when none is found.
    /// Later accesses return the cached object.
    /// </summary>
    static public AssaultEntryDatabase Instance
    {
        get
        {
            if ( instance == null )
                instance = DataAssetManager.LoadOrCreateDataAsset <AssaultEntryDatabase>(AssetName);
            return instance;
        }
    }
    static AssaultEntryDatabase instance;

    public List<AssaultEntryData> GetEntries( string id )
    {
        List<AssaultEntryData> list = new List<AssaultEntryData>();
        foreach( AssaultEntryData entry in Items )
        {
            // This is a prefix match, so "A_1" also selects "A_12" and "A_10x". The returned list
            // is new each call and is empty when nothing matches.
            if( entry.Id.StartsWith(id) )
                list.Add( entry );
        }
        return list;
    }

    static public Sprite GetInformantPortrait( string id, int index )
    {
        // The asset name is the id with the index appended directly, so id "X" and index 2 give
        // "X2".
        return GameAssetBundleManager.Load<Sprite>( AssetCategory.Assaults, id + index );
    }

    static public string GetInformantNameId( string id, int index )
    {
        // Each key helper follows one pattern: id, tag, index. For example, "X" and 2 give
        // "X_NAME2".
        return id +"_NAME"+ index;
    }

    static public string GetInformantDescriptionId( string id, int index )
    {
        return id +"_DESC"+ index;
    }

    static public string GetInformantPreludeId( string id, int index )
    {
        return id +"_PRELUDE"+ index;
    }

    static public string GetInformantPropositionId( string id, int index )
    {
        return id +"_PROP"+ index;
    }

    static public string GetInformantInfoId( string id, int index )
    {
        return id +"_INFO"+ index;
    }

    static public string GetInformantWiretapId( string id, int index )
    {
        return id +"_WIRE"+ index;
    }

    static public string GetSlotNameId( string id, int index )
    {
        return id +"_SLOT"+ index;
    }
}

// ========================================================================== //

[Serializable]
public class AssaultEntryData : BaseData
{
    /// <summary>
    /// Taken from the part of Id after its first underscore.
    /// </summary>
    public int Index;

    /// <summary>
    /// Both arrays are sized to three. LoadFromJson replaces every element, with array position i
    /// holding number i+1.
    /// </summary>
    public Slot[] Slots = new Slot[3];
    public Informant[] Informants = new Informant[3];

    [Serializable]
    public class Slot
    {
        public int Index;
        public SideQuestCharacteristics Characteristic;
        public TacticsItems Item1;
        public TacticsItems Item2;
        public TacticsSkills Skill = TacticsSkills.None;

        public Slot(){}

        /// <summary>
        /// Reads the keys "slot{index}_char", "_item1", "_item2" and "_skill", so index 2 reads
        /// "slot2_item1" and so on.
        /// </summary>
        public Slot( int index, JsonData data )
        {
            Index = index;

            data.TryGetEnum( "slot"+index+"_char", out Characteristic );
            data.TryGetEnum( "slot"+index+"_item1", out Item1 );
            data.TryGetEnum( "slot"+index+"_item2", out Item2 );
            // The out parameter overwrites the None initializer, so None is set again when the
            // skill key is absent.
            if( !data.TryGetEnum( "slot"+index+"_skill", out Skill ) )
                Skill = TacticsSkills.None;
        }
    }

    [Serializable]
    public class Informant
    {
        public int Index;
        public string LootBargain;
        public int MoneyBargain;

        public Informant(){}

        /// <summary>
        /// A bargain starting with "$" is money: "$250" gives MoneyBargain 250 and leaves
        /// LootBargain null. Any other text is kept as a loot id. A missing key leaves both fields
        /// at their defaults.
        /// </summary>
        public Informant( int index, JsonData data )
        {
            Index = index;
            string bargain = null;
            data.TryGetValue( "bargain"+index, out bargain );
            if( bargain != null )
            {
                if( bargain.StartsWith("$") )
                    MoneyBargain = int.Parse( bargain.Remove(0,1) );
                else
                    LootBargain = bargain;
            }
        }
    }

    protected override void LoadFromJson( JsonData data )
    {
        // Id "ASSAULT_3" splits to ["ASSAULT","3"], giving Index 3. If the Id has no underscore or
        // no number there, the exception is caught and logged by BaseData.Load, and the slots are
        // not filled.
        Index = int.Parse( Id.Split('_')[1] );

        for( int i=0; i<3; i++ )
        {
            Slots[i] = new Slot( i+1, data );
            Informants[i] = new Informant( i+1, data );
        }
    }
}
