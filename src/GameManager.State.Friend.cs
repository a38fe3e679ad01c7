/*
 * Runtime record of one friend. The saved fields are Id, Unlocked and UniqueEvent, while display
 * texts and the FriendData are looked up from FriendDatabase by Id. The parameterless constructor
 * leaves Data null, so OnDeserialization must run before Data or RefuseMessage are used.
 */
using System.Xml.Serialization;

public class Friend
{
    private FriendData data;

    public Friend()
    {
        IsActive = true;
    }

    public Friend(string id)
    {
        Id = id;
        data = FriendDatabase.Instance[Id];
        IsActive = true;
    }

    public string Id { get; set; }

    public bool Unlocked { get; set; }

    /// <summary>
    /// Not saved; both constructors and OnDeserialization set it to true.
    /// </summary>
    [XmlIgnore]
    public bool IsActive { get; set; }

    public bool UniqueEvent { get; set; }

    [XmlIgnore]
    public string Name
    {
        get { return FriendDatabase.Instance.GetName(Id); }
    }

    [XmlIgnore]
    public string ServiceName
    {
        get { return FriendDatabase.Instance.GetServiceName(Id); }
    }

    [XmlIgnore]
    public string ServiceDescription
    {
        get { return FriendDatabase.Instance.GetServiceDescription(Id); }
    }

    [XmlIgnore]
    public string DispatchDescription
    {
        get { return FriendDatabase.Instance.GetDispatchDescription(Id); }
    }

    [XmlIgnore]
    public FriendData Data
    {
        get { return data; }
    }

    public string RefuseMessage
    {
        // Alcoholism and Energy services have their own refusal text; every other service falls
        // back to the maxed-out-skill message.
        get
        {
            if (data.Service == FriendServices.Alcoholism)
            {
                return TextDatabase.Localize("FriendAlcoholismRefuse");
            }
            if (data.Service == FriendServices.Energy)
            {
                return TextDatabase.Localize("FriendEnergyRefuse");
            }
            return TextDatabase.Localize("MaxedOutOnSkillMessage");
        }
    }

    public void OnDeserialization()
    {
        // Rebinds the database entry, because only Id is restored by loading.
        data = FriendDatabase.Instance[Id];
    }
}
