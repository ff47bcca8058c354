// Official names the campaign's own levels (SceneManager.levels), so it is Campaign.
public enum LevelTypeValue {
	Campaign,
	Personal,
	Comunity,
	Quick,
	Official = Campaign
}
