/*
 * Deserializes the game's metadata XML, rooted at a root element, into lists of equipment,
 * monster, stage and boss summon records plus version info. LoadFromText then indexes the
 * equipment records by id in EquipMetas. The shared instance starts with every collection empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[XmlRoot("root")]
public class MetadataContainer
{
	public static MetadataContainer instance = new MetadataContainer();

	[XmlElement("version_result")]
	public int mServerResult;

	[XmlElement("version_info")]
	public VersionInfo mVersionInfo;

	[XmlArray("equip_metas")]
	[XmlArrayItem("equip_meta")]
	public List<EquipMeta> mEquipMetas = new List<EquipMeta>();

	/// <summary>
	/// XmlSerializer cannot handle a Dictionary, so this field is ignored during deserialization
	/// and built from mEquipMetas afterwards.
	/// </summary>
	[XmlIgnore]
	public Dictionary<int, EquipMeta> EquipMetas = new Dictionary<int, EquipMeta>();

	[XmlArray("monster_metas")]
	[XmlArrayItem("monster_meta")]
	public List<MonsterMeta> MonsterMetas = new List<MonsterMeta>();

	[XmlArray("stage_infos")]
	[XmlArrayItem("stage_info")]
	public List<StageInfo> StageInfo = new List<StageInfo>();

	[XmlArray("boss_summons")]
	[XmlArrayItem("boss_summon")]
	public List<BossSummonInfo> BossSummonInfo = new List<BossSummonInfo>();

	public static MetadataContainer LoadFromText(string text)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(MetadataContainer));
		MetadataContainer meta = serializer.Deserialize(new System.IO.StringReader(text)) as MetadataContainer;
		// ToDictionary throws if two equipment metas share an id; XML whose root does not match
		// throws inside Deserialize instead.
		meta.EquipMetas = meta.mEquipMetas.ToDictionary(x => x.id);
		return meta;
	}
}

/// <summary>
/// Fields without attributes map to child elements of the same name.
/// </summary>
public class VersionInfo
{
	public string server_url;
	public string link;
}

public class EquipMeta
{
	public int id;
	public int category;
	public int type;
	public string name;
	public string img_name;
}

public class MonsterMeta
{
	public int id;
	public int type;
	public int prefab;
	public int option_id1;
	public float option_val1;
	public int option_id2;
	public float option_val2;
	public int option_id3;
	public float option_val3;
	public int option_id4;
	public float option_val4;
	public int option_id5;
	public float option_val5;
	public int option_id6;
	public float option_val6;
	public int option_id7;
	public float option_val7;
}

public class StageInfo
{
	public int stage_no;
	public int clear_gold;
	public int clear_sealstone;
	public int clear_exp;
}

public class BossSummonInfo
{
	public int boss_id;
	public int battle_point;
	public int need_seal_stone;
}
