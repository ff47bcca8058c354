/*
 * Reapplies all custom UI constraints at startup and whenever the main camera's pixel size
 * changes, including in edit mode. It also exposes a lazily found single instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIManager : MonoBehaviour {
	static private UIManager m_instance;
	
	private float lastScreenWidth;
	private float lastScreenHeight;
	
	public static UIManager Instance
	{
		get
		{
			if(m_instance == null)
				m_instance = FindObjectOfType<UIManager>();
			return m_instance;
		}
	}
	
	// Use this for initialization
	void Awake() {
		CustomUIConstraint.ApplyAllCustomConstraints(true);
	}
	
	// Update is called once per frame
	public void Update () {
		// The last size starts at zero, so the first Update also reapplies constraints.
		if(Camera.main.pixelHeight != lastScreenHeight || Camera.main.pixelWidth != lastScreenWidth) {
			
			lastScreenHeight = Camera.main.pixelHeight;
			lastScreenWidth = Camera.main.pixelWidth;
			
			CustomUIConstraint.ApplyAllCustomConstraints(true);
		}
	}
	
}
