/// <summary>
/// サーバーとの接続状態
/// </summary>
public enum ServerState
{
	Start,
	Success,
	Error
}
