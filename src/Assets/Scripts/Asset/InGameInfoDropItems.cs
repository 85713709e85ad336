/// <summary>
/// Drop record; DataMng picks the ones with g_flag 0, ordered by gid.
/// </summary>
public class InGameInfoDropItems
{
	public int tid;
	public int id;
	public int gid;
	public int g_flag;
}
