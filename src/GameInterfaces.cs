/// <summary>
/// A list row that asked the server for an action; told when the reply arrives.
/// </summary>
public interface IActionResponse {
	void OnSuccess(string en);
}

/// <summary>
/// Told which alert the player confirmed.
/// </summary>
public interface IAlertAction {
	void OnConformed(string typ);
}

/// <summary>
/// A window that asks the server for its data when it opens.
/// </summary>
public interface IRequestDataToServer {
	void RequestDataToServer();
}
