/*
 * Starts the game scene and drives it every frame. Awake finds and initialises the audio layer and
 * the camera, builds the RGame, and then readies each render layer, in that order. Update handles
 * two sound hotkeys and then runs game.Update. LateUpdate runs game.Draw, re-centres each layer's
 * mesh bounds on the camera and pushes each layer's mesh. Leaderboard list and save requests run
 * as Playtomic coroutines, and listed scores are copied into the game's scoreboard fields. Game
 * data is saved on quit.
 */
using UnityEngine;
using System.Collections;
using Ralvelia;

public class UnityManager : MonoBehaviour
{
	private RGame game;
	private int num_render_layers;
 
	//Render Layer: the game will render layer by layer (each layer is a single texture)
	public GameObject[] render_layer;
	/// <summary>
	/// Must be sized to match render_layer, because StartGame fills it slot by slot from each layer
	/// object.
	/// </summary>
	public UnityRenderLayer[] render_layer_script;
	
	//Audio Layer: this is a collection of the sounds in the game and audio player api
	public GameObject audio_layer;
	public UnityAudioLayer audio_layer_script;
	
	//Camera references
	public GameObject main_camera;
	public UnityCamera camera_script;
		
	public BoxCollider box;
	
	public bool mac;
	
	public string resolution;
	public float ratio;
	
	/// <summary>
	/// Indexed by the lb_id passed to the leaderboard calls; these names are the leaderboard keys
	/// sent to the service.
	/// </summary>
	public string[] lb_names = {	"WAVES",
									"PURSUIT",
									"DIVISION",
									"ENTROPY",
									"FIREPOWER",
									"FOCUS"};
									
	public string[] lb_filter = {	"alltime",
									"last7days"};
	
	private void Awake()
	{
		StartGame();
	}
	
	private void StartGame()
	{
		// Width over height of the window the launcher set up; the camera uses it to size its
		// view.
		ratio = (float)Screen.width/(float)Screen.height;

		Playtomic.Initialise(
			0,
			"YOUR_PLAYTOMIC_GUID",
			"YOUR_PLAYTOMIC_API_KEY"
		);
				
		Playtomic.Log.View();
		
		if( Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXDashboardPlayer ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXWebPlayer )
		{
			mac = true;
		}
		else{
			mac = false;
		}
		
		//Load the Box Collider which represents the screen
		box = (BoxCollider)GetComponent(typeof(BoxCollider));
		
		//Initialize Audio Layer
		audio_layer = GameObject.Find("AudioLayer");
		audio_layer_script = (UnityAudioLayer) audio_layer.GetComponent(typeof(UnityAudioLayer));
		// Audio and camera are ready before the RGame is constructed with this manager.
		audio_layer_script.InitAudio();

		main_camera = GameObject.Find("Main Camera");
		camera_script = (UnityCamera)main_camera.GetComponent(typeof(UnityCamera));
		camera_script.Init(ratio);
		
		//Create an RGame instance and Initialize
		game = new RGame(this);
		game.Initialize();
		
		//Initialize UV coords
		game.InitAtlasUVs();
		
		//Link up the render layer scripts, and initialize them
		num_render_layers = render_layer.Length;
		// Layer i gets render queue i, so layers draw in index order. InitDrawing runs only after
		// all layers exist.
		for(int i=0; i<num_render_layers; ++i){
			render_layer_script[i] = (UnityRenderLayer)render_layer[i].GetComponent(typeof(UnityRenderLayer));
			render_layer_script[i].InitRenderLayer(i);
		}
		game.InitDrawing();
		
		Debug.Log("Finished Loading Unity Manager");
		
		for(int i=0; i<num_render_layers; ++i){
			// A 1000-unit box around the camera stands in for the mesh's own bounds when it is
			// checked for visibility.
			render_layer_script[i].mesh.bounds = new Bounds(camera_script.cam_position, Vector3.one*1000);
		}
	}
	
	private void Update()
	{
		if( Input.GetKeyDown(KeyCode.Minus) ){
			// Minus flips effect volume between 1 and 0. Equals pauses or resumes the music.
			audio_layer_script.volume_fx = 1.0f-audio_layer_script.volume_fx;
		}
		
		if( Input.GetKeyDown(KeyCode.Equals) ){
			audio_layer_script.music_enabled = !audio_layer_script.music_enabled;
			if( !audio_layer_script.music_enabled ){
				audio_layer_script.PauseMusic();
			}
			else{
				audio_layer_script.UnPauseMusic();
			}
		}
		
		//-------------------------------------------------
		//, MAIN UPDATE GAME LOGIC (this gets called once per frame(60fps))
		game.Update();
		//-------------------------------------------------
	}
	
	public void LeaderboardRetrive( int lb_id, int filter, int page ){
		game.sb_status = "RETRIEVING SCORES...";
		StartCoroutine(ListScores(lb_names[lb_id], lb_filter[filter], page));
	}
	
	IEnumerator ListScores( string leaderboard, string filter, int page )
	{
		// The service's pages start at 1 and the game's start at 0, hence page+1. Each page holds
		// 10 scores.
		yield return StartCoroutine(Playtomic.Leaderboards.List(leaderboard, true, filter, page+1, 10, false));
         
		Playtomic_Response response = Playtomic.Leaderboards.GetResponse("List");
         
		// Results are applied only while game.sb_state is nonzero. On failure, a log line is
		// written and the scoreboard is left as it was.
		if (response.Success && game.sb_state != 0) {  
			Debug.Log("Scores listed successfully: " + response.NumItems + " in total, " + response.Scores.Count + " returned");
	    	// A short page is the last page. Otherwise the last page comes from the total: 25
	    	// scores give (25-1)/10 = 2, so pages run from 0 to 2.
	    	if( response.Scores.Count < 10 ){
				game.sb_last_page = page;
			}
			else{
				game.sb_last_page = ((int)response.NumItems-1)/10;
			}
			game.scoreboard_change_fade = 1.0f;
			if( response.Scores.Count > 0 ){
				Debug.Log("Returned "+response.Scores.Count+" scores on page "+page);
				for(int i=0; i<response.Scores.Count; ++i){
					game.sb_scores[i] = (long)response.Scores[i].Points;
					game.sb_names[i]  = response.Scores[i].Name;
					game.sb_extras[i] = (response.Scores[i].CustomData.ContainsKey("XTRA")) ? 
						response.Scores[i].CustomData["XTRA"] : "0";
					Debug.Log(response.Scores[i].Name + ": " + response.Scores[i].Points+": "+game.sb_extras[i]);
				}
				// Slots past the returned scores are blanked so entries from the previous page do
				// not remain.
				for(int i=response.Scores.Count; i<10; ++i){
					game.sb_scores[i] = 0;
					game.sb_names[i]  = string.Empty;
					game.sb_extras[i] = "0";
				}
				game.sb_status = string.Empty;
			}
			else{
				for(int i=0; i<10; ++i){
					game.sb_scores[i] = 0;
					game.sb_names[i]  = string.Empty;
					game.sb_extras[i] = "0";
				}
				// An empty page steps sb_page back by one, never below 0, and marks that page as
				// the last.
				game.sb_page = Mathf.Max(0,game.sb_page-1);
				game.sb_last_page = game.sb_page;
				Debug.Log("Returned a blank page, rolling last_page back by 1 to "+page);
				game.sb_status = string.Empty;
			}
		}
		
		else {
			Debug.Log("Score list maybe failed to load because of " + response.ErrorCode + ": " + response.ErrorDescription);		
	    }
	}

	
	public void LeaderboardSend(string player, int lb_id, long new_score, string new_extra)
	{
		// Scores of zero or less are never sent.
		if( new_score > 0 ){
			StartCoroutine(SaveScore(player, lb_names[lb_id], new_score, new_extra));
		}
	}
	
	IEnumerator SaveScore(string player, string leaderboard, long new_score, string new_extra)
	{
		Playtomic_PlayerScore score = new Playtomic_PlayerScore();
		score.Name = player;
		score.Points = new_score;
		// Stored under XTRA, the same key ListScores reads back into sb_extras.
		score.CustomData["XTRA"] = new_extra;
		
		Debug.Log("Sending score for "+leaderboard+" by "+player+" of "+new_score+" and "+new_extra);
		
		yield return StartCoroutine(Playtomic.Leaderboards.Save(leaderboard, score, true, false));

		Playtomic_Response response = Playtomic.Leaderboards.GetResponse("Save");

		if (response.Success) {
			Debug.Log("Score saved!");
		}
		
		else {
			Debug.Log("Score may have failed to save because of " + response.ErrorCode + ": " + response.ErrorDescription);
		}		
	}
	
	private void LateUpdate()
	{
		//-------------------------------------------------
		//, DRAW EVERYTHING (draws the screen in the strictest, pool-esque sense)
    	game.Draw();	
		//-------------------------------------------------
    	//change layer-bounds to where the camera is instead
		for(int i=0; i<num_render_layers; ++i){
			// Bounds follow the camera after Draw, and then each layer uploads its mesh.
			render_layer_script[i].mesh.bounds = new Bounds(camera_script.cam_position, Vector3.one*1000);
		}		
		for(int i=0; i<num_render_layers; ++i){
			render_layer_script[i].DrawFinal();
		}
	}
	
	public void OnApplicationQuit()
	{
		Debug.Log("Saving Data on Quit");
		game.SaveToDevice();	
	}
}
