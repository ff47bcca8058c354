// Empty is the state before any menu. None is play with no menu open; Game (GUIManager) and
// Options (ProgressMenu) are the older aGUI screens' names for None and OptionsSlide.
public enum GameMenus {
	Empty,
	Main,
	LevelSelection,
	Game,
	None = Game,
	Progress,
	Community,
	PLevelList,
	CLevelList,
	OptionsSlide,
	Publish,
	MenuLevelEditor,
	Options = OptionsSlide
}
