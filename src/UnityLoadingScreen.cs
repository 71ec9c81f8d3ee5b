/*
 * Shows a small launcher window where the player picks a screen size, windowed or full screen,
 * bloom and particle detail, then applies the size and loads the next scene. The choices are kept
 * in public static fields, so they outlast this scene; the camera, for example, reads bloom from
 * here. Awake restores saved choices and picks a default size. OnGUI draws the form every frame
 * and records clicks. Update waits out a short delay after START GAME before loading scene 1.
 */
using UnityEngine;

public class UnityLoadingScreen : MonoBehaviour
{
	private const int LAUNCHER_W = 288;
	private const int LAUNCHER_H = 326;
	private const int GUI_GAP = 4;
	private const int GUI_BUTTON_HEIGHT = 25;
	private const int GUI_BUTTON_WIDTH  = 56;
	private const int GUI_MIDDLE_BUTTON = LAUNCHER_W/2;
	private const int GUI_LEFT_BUTTON   = 20;
	private const int GUI_RIGHT_BUTTON  = LAUNCHER_W-GUI_LEFT_BUTTON;

	public static int   res_w = 1280;
	public static int   res_h = 720;
	public static bool fullscreen = false;
	/// <summary>
	/// Index into Screen.resolutions for standard mode. The value -1 means nothing is chosen yet,
	/// so Awake picks a size.
	/// </summary>
	public static int   res_index = -1;
	public static bool bloom = true;
	public static bool particles = true;
	public static bool custom = true;
	public static int custom_index = 2;
	public static int CUSTOM_MAX = 0;
	public static int[] custom_w = {640, 960, 1280, 1600, 1920};
	public static int[] custom_h = {360, 540, 720, 900, 1080};
		
	public GUISkin gui_skin;
	public Texture2D bg_texture;
	
	private float timer;
	private bool start;
	
	void Awake()
	{
		QualitySettings.vSyncCount = 1;
		// The window is first shrunk to the form's own 288x326 size. Each saved setting then falls
		// back to the static's current value when it has not been stored.
		Screen.SetResolution(LAUNCHER_W, LAUNCHER_H, false);
		res_index = PreviewLabs.PlayerPrefs.GetInt("LAUNCHER_RESOLUTION", res_index);
		fullscreen = PreviewLabs.PlayerPrefs.GetBool("LAUNCHER_FULLSCREEN", fullscreen);
		custom = PreviewLabs.PlayerPrefs.GetBool("LAUNCHER_CUSTOM", custom);
		custom_index = PreviewLabs.PlayerPrefs.GetInt("LAUNCHER_CUSTOM_INDEX", custom_index);
		bloom = PreviewLabs.PlayerPrefs.GetBool("LAUNCHER_BLOOM", bloom);
		particles = PreviewLabs.PlayerPrefs.GetBool("LAUNCHER_PARTICLES", particles);
		// A missing or out-of-range index falls back to an exact 1280x720 entry if one is listed.
		// Otherwise it takes the widest ratio under 1.8, which admits 16:9 (1.778) and excludes
		// wider screens. If no ratio is above 1, it uses index 0.
		if( res_index < 0 || res_index >= Screen.resolutions.Length ){
			int best_index = -1;
			int second_best_index = 0;
			float second_best_ratio = 1;
			for(int i=0; i<Screen.resolutions.Length; ++i){
				if( Screen.resolutions[i].width == 1280 && Screen.resolutions[i].height == 720 ){
					best_index = i;
				}
				else{
					float new_ratio = (float)Screen.resolutions[i].width/(float)Screen.resolutions[i].height;
					if( new_ratio < 1.8f && new_ratio > second_best_ratio ){
						second_best_ratio = new_ratio;
						second_best_index = i;
					}
				}
			}
			if( best_index > -1 ){
				res_index = best_index;
			}
			else{
				res_index = second_best_index;
			}
		}
		// The last listed resolution is taken as the display maximum. The loop starts at 1, so
		// 640x360 stays allowed. With a 1680x1050 maximum, 1600x900 fits and CUSTOM_MAX becomes 3.
		int MAX_WIDTH = Screen.resolutions[Screen.resolutions.Length-1].width;
		int MAX_HEIGHT = Screen.resolutions[Screen.resolutions.Length-1].height;
		for(int i=1; i<custom_w.Length; ++i){
			if( custom_w[i] <= MAX_WIDTH && custom_h[i] <= MAX_HEIGHT ){
				CUSTOM_MAX = i;
			}
		}
		if( custom_index > CUSTOM_MAX ){
			custom_index = CUSTOM_MAX;
		}
	}

	void Update()
	{
		if( start ){
			timer -= Time.deltaTime;
			if( timer <= 0 ){
				// The 0.25 s delay lets the resolution change take effect before the scene loads.
				Application.LoadLevel(1);
			}
		}
	}
	
	void OnGUI()
	{
		GUI.skin = gui_skin;
		if( start ){
			GUI.Box(new Rect(res_w/2-(224/2), res_h/2-GUI_BUTTON_HEIGHT/2, 224, GUI_BUTTON_HEIGHT), "STARTING GAME...");	
		}
		else{
			GUI.DrawTexture( new Rect(0, 0, LAUNCHER_W, LAUNCHER_H), bg_texture );
			int cur_height = 80;
			GUI.Box(new Rect(GUI_LEFT_BUTTON-4, cur_height, 256, 160), string.Empty);
			cur_height += GUI_GAP;
			// GUI.Toggle returns its drawn state, and only a true result writes, so each pair acts
			// as a pair of radio buttons: clicking the lit one leaves it lit. Choosing custom also
			// forces windowed mode.
			if(GUI.Toggle(new Rect(GUI_LEFT_BUTTON, cur_height, 112, GUI_BUTTON_HEIGHT), custom, "CUSTOM")){
				custom = true;
				fullscreen = false;
			}
			if(GUI.Toggle(new Rect(GUI_RIGHT_BUTTON-112, cur_height, 112, GUI_BUTTON_HEIGHT), !custom, "STANDARD ")){
				custom = false;
			}
			cur_height += GUI_BUTTON_HEIGHT + GUI_GAP;
			if( custom ){
				GUI.Box(new Rect(GUI_MIDDLE_BUTTON-GUI_BUTTON_WIDTH, cur_height, 112, GUI_BUTTON_HEIGHT), custom_w[custom_index].ToString()+"x"+custom_h[custom_index].ToString()+" ");		
				if(GUI.Button(new Rect(GUI_RIGHT_BUTTON-GUI_BUTTON_WIDTH, cur_height, GUI_BUTTON_WIDTH, GUI_BUTTON_HEIGHT), ">>")){
					// Steps through 0 to CUSTOM_MAX and wraps around. Adding CUSTOM_MAX below is
					// one step back, so with CUSTOM_MAX 3, index 0 goes to 3.
					custom_index = (custom_index+1)%(CUSTOM_MAX+1);
				}
				if(GUI.Button(new Rect(GUI_LEFT_BUTTON, cur_height, GUI_BUTTON_WIDTH, GUI_BUTTON_HEIGHT), "<<")){
					custom_index = (custom_index+CUSTOM_MAX)%(CUSTOM_MAX+1);
				}
			}
			else{
				GUI.Box(new Rect(GUI_MIDDLE_BUTTON-GUI_BUTTON_WIDTH, cur_height, 112, GUI_BUTTON_HEIGHT), Screen.resolutions[res_index].width.ToString()+"x"+Screen.resolutions[res_index].height.ToString());		
				if(GUI.Button(new Rect(GUI_RIGHT_BUTTON-GUI_BUTTON_WIDTH, cur_height, GUI_BUTTON_WIDTH, GUI_BUTTON_HEIGHT), ">>")){
					res_index = (res_index+1)%Screen.resolutions.Length;
					// Entries the same size as their neighbour are skipped, so one press passes
					// every entry of a size. Going right lands on the first entry of such a run
					// and going left lands on the last. The right-hand loop stops at index 0.
					while(res_index > 0 && (Screen.resolutions[res_index].height == Screen.resolutions[res_index-1].height && Screen.resolutions[res_index].width == Screen.resolutions[res_index-1].width)){
						res_index = (res_index+1)%Screen.resolutions.Length;
					}
				}
				if(GUI.Button(new Rect(GUI_LEFT_BUTTON, cur_height, GUI_BUTTON_WIDTH, GUI_BUTTON_HEIGHT), "<<")){
					res_index = (res_index+Screen.resolutions.Length-1)%Screen.resolutions.Length;
					while(res_index < Screen.resolutions.Length-1 && (Screen.resolutions[res_index].height == Screen.resolutions[res_index+1].height && Screen.resolutions[res_index].width == Screen.resolutions[res_index+1].width)){
						res_index = (res_index+Screen.resolutions.Length-1)%Screen.resolutions.Length;
					}
				}
			}
			cur_height += GUI_BUTTON_HEIGHT + GUI_GAP;
			if(GUI.Toggle(new Rect(GUI_LEFT_BUTTON, cur_height, 112, GUI_BUTTON_HEIGHT), !fullscreen, "WINDOWED ")){
				fullscreen = false;
			}
			if( custom ){
				// Full screen is offered only for standard sizes, so custom sizes always run
				// windowed.
				GUI.Box(new Rect(GUI_RIGHT_BUTTON-112, cur_height, 112, GUI_BUTTON_HEIGHT), "NOT IN CUSTOM "); 
			}
			else if(GUI.Toggle(new Rect(GUI_RIGHT_BUTTON-112, cur_height, 112, GUI_BUTTON_HEIGHT), fullscreen, "FULL SCREEN ")){
				fullscreen = true;
			}
			cur_height += GUI_BUTTON_HEIGHT + GUI_GAP + 10;
			if(GUI.Toggle(new Rect(GUI_LEFT_BUTTON, cur_height, 112, GUI_BUTTON_HEIGHT), !bloom, "BLOOM OFF")){
				bloom = false;
			}
			if(GUI.Toggle(new Rect(GUI_RIGHT_BUTTON-112, cur_height, 112, GUI_BUTTON_HEIGHT), bloom, "BLOOM ON ")){
				bloom = true;
			}
			cur_height += GUI_BUTTON_HEIGHT + GUI_GAP;
			if(GUI.Toggle(new Rect(GUI_LEFT_BUTTON, cur_height, 112, GUI_BUTTON_HEIGHT), !particles, "LOW PARTICLES ")){
				particles = false;
			}
			if(GUI.Toggle(new Rect(GUI_RIGHT_BUTTON-112, cur_height, 112, GUI_BUTTON_HEIGHT), particles, "HIGH PARTICLES ")){
				particles = true;
			}
			cur_height += GUI_BUTTON_HEIGHT + GUI_GAP + 10;
			if(GUI.Button(new Rect(GUI_LEFT_BUTTON, cur_height, GUI_RIGHT_BUTTON-GUI_LEFT_BUTTON, GUI_BUTTON_HEIGHT), "START GAME  ")){
				if( custom ){
					res_w = custom_w[custom_index];
					res_h = custom_h[custom_index];
				}
				else{
					res_w = Screen.resolutions[res_index].width;
					res_h = Screen.resolutions[res_index].height;
				}
				// Applies the size at once; Update loads the scene after the delay.
				Screen.SetResolution(res_w, res_h, fullscreen);
				timer = 0.25f;
				start = true;
			}
			cur_height += GUI_BUTTON_HEIGHT + GUI_GAP + 10;
			GUI.Box(new Rect(GUI_LEFT_BUTTON, cur_height, GUI_RIGHT_BUTTON-GUI_LEFT_BUTTON, GUI_BUTTON_HEIGHT), "IDEAL RES. WIDTH: 1280 OR 1920");
		}
	}
}
