/// <summary>
/// How a match is played. Its int goes to the server as the CHECKCOINS flag and comes back as
/// offline.
/// </summary>
public enum GameMode {
	Online,
	Practice,
	SpliteMode
}

/// <summary>
/// The server's sex value and the animators' index.
/// </summary>
public enum MyGender {
	Female = 0,
	Male = 1,
	NotSet
}

/// <summary>
/// The server's ht value and the animators' "Side".
/// </summary>
public enum MySide {
	Righty = 0,
	Lefty = 1
}

public enum SmartLevel {
	easy_level = 1,
	medium_level = 2,
	hard_level = 3,
	help_level
}

public enum AlertType {
	PlayReq,
	Busy,
	CanclePlayReq,
	invite,
	MyNWError,
	MyNWErrorINTable,
	OppNwError,
	NameValidation,
	feedback,
	report
}

public enum StoreType {
	Coin = 0,
	Racket = 1
}

/// <summary>
/// Indexes into SoundManager's effect clips; 0 is the button tap.
/// </summary>
public enum SFX_Sounds {
	BUTTON_TAP = 0
}

public enum SOUND {
	UI_CLICK = 0
}

public enum MyAudioClip {
	serve_ball = 4
}

public enum TouchDirection {
	LEFT,
	RIGHT
}

public enum MouseState {
	Idle,
	Down,
	Drag,
	Up
}
