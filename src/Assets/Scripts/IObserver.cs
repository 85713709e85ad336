/// <summary>
/// Receives DataEvent notifications; UIInGameMng registers with DataMng as one.
/// </summary>
public interface IObserver
{
	void OnNotify(Constant.DataEvent e);
}
