/// <summary>
/// What NoticePanelScript tells the player.
/// </summary>
public enum NoticeType {
	FbNeedLogin,
	HeartFull,
	MaxLevel,
	QuitGame
}
