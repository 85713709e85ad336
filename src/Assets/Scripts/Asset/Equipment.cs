/// <summary>
/// Plain item record whose numbered option id and value pairs DataMng adds into its option totals.
/// </summary>
public class Equipment
{
	public int inven_id;
	public int id;
	public int grade;
	public int level;
	public int max_level;
	public int power_level;
	public int item_type;
	public int hole_cnt;
	public int item_count;
	/// <summary>
	/// DataMng counts the item as worn, together with its components, when state is 1 to 99.
	/// </summary>
	public int state;
	public int identify;
	public int identify_time;
	public int change_option;
	public int component_id1;
	public int component_id2;
	public int component_id3;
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
	public int option_id8;
	public float option_val8;
	public int option_id9;
	public float option_val9;

	public int array_id;
	public System.DateTime now_time = System.DateTime.Now;

	public Equipment DeepCopy()
	{
		// Memberwise copy; every field is an int, float or DateTime, so the copy shares nothing
		// with the source.
		return (Equipment)MemberwiseClone();
	}
}
