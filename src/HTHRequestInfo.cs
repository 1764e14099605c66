/// <summary>
/// A friend's challenge: who sent it, the sets and the bet, as the server sent them. A struct, so
/// GS holds one without creating it.
/// </summary>
public struct HTHRequestInfo {
	public string ID;
	public string Name;
	public string Set;
	public string bet_coin;
}
