using UnityEngine;

namespace Ralvelia
{
	/// <summary>
	/// The game as far as UnityManager uses it: the online scoreboard screen, its drawing into the
	/// render layers, the music and saving the launcher's choices.
	/// </summary>
	public class RGame
	{
		//effects of the audio layer's table
		private const int FX_DENY = 29;
		private const int FX_ACCEPT = 30;
		private const int FX_TICK = 31;
		
		private const float GLYPH_SIZE = 16;
		private const float LINE_HEIGHT = 24;
		private const float TEXT_LEFT = 64;
		private const float TEXT_TOP = 64;
		
		private UnityManager manager;
		private UnityRenderLayer[] layers;
		private Vector2[] atlas_uvs;
		
		//scoreboard: sb_state 0 is closed; the manager fills the rows, sb_page is 0-based
		public int sb_state;
		public int sb_page;
		public int sb_last_page;
		public string sb_status;
		public float scoreboard_change_fade;
		public long[] sb_scores = new long[10];
		public string[] sb_names = new string[10];
		public string[] sb_extras = new string[10];
		private int sb_board;
		private int sb_filter;
		
		public RGame(UnityManager manager)
		{
			this.manager = manager;
		}
		
		public void Initialize()
		{
			for(int i=0; i<10; ++i){
				sb_names[i] = string.Empty;
				sb_extras[i] = "0";
			}
			sb_state = 0;
			sb_status = string.Empty;
			manager.audio_layer_script.PlayMusic(0);
		}
		
		/// <summary>
		/// The font fills the layers' texture as a 16x16 grid, one cell per character code, code 0 at
		/// the top left. Corners run top-left, top-right, bottom-right, bottom-left, with v upward.
		/// </summary>
		public void InitAtlasUVs()
		{
			const float CELL = 1.0f/16;
			atlas_uvs = new Vector2[256*4];
			for(int c=0; c<256; ++c){
				float u = (c%16)*CELL;
				float v = 1.0f-(c/16)*CELL;
				atlas_uvs[c*4+0] = new Vector2(u, v);
				atlas_uvs[c*4+1] = new Vector2(u+CELL, v);
				atlas_uvs[c*4+2] = new Vector2(u+CELL, v-CELL);
				atlas_uvs[c*4+3] = new Vector2(u, v-CELL);
			}
		}
		
		public void InitDrawing()
		{
			layers = manager.render_layer_script;
		}
		
		/// <summary>
		/// Tab opens or closes the scoreboard. While open, the arrows step the page (right, left) and
		/// the board (up, down), and F swaps the filter; each asks the manager for that page.
		/// </summary>
		public void Update()
		{
			if( Input.GetKeyDown(KeyCode.Tab) ){
				sb_state = 1-sb_state;
				if( sb_state != 0 ){
					manager.audio_layer_script.PlayCue(FX_ACCEPT);
					ShowPage(0);
				}
			}
			else if( sb_state != 0 ){
				if( Input.GetKeyDown(KeyCode.RightArrow) ){
					StepPage(1);
				}
				if( Input.GetKeyDown(KeyCode.LeftArrow) ){
					StepPage(-1);
				}
				if( Input.GetKeyDown(KeyCode.UpArrow) ){
					StepBoard(manager.lb_names.Length-1);
				}
				if( Input.GetKeyDown(KeyCode.DownArrow) ){
					StepBoard(1);
				}
				if( Input.GetKeyDown(KeyCode.F) ){
					sb_filter = 1-sb_filter;
					manager.audio_layer_script.PlayCue(FX_TICK);
					ShowPage(0);
				}
			}
			scoreboard_change_fade = Mathf.Max(0, scoreboard_change_fade-0.05f);
			manager.audio_layer_script.ContinueMusic();
		}
		
		private void StepPage(int step)
		{
			if( sb_page+step < 0 || sb_page+step > sb_last_page ){
				manager.audio_layer_script.PlayCue(FX_DENY);
			}
			else{
				manager.audio_layer_script.PlayCue(FX_TICK);
				ShowPage(sb_page+step);
			}
		}
		
		// Adding Length-1 steps back one board.
		private void StepBoard(int step)
		{
			sb_board = (sb_board+step)%manager.lb_names.Length;
			manager.audio_layer_script.PlayCue(FX_TICK);
			ShowPage(0);
		}
		
		private void ShowPage(int page)
		{
			sb_page = page;
			manager.LeaderboardRetrive(sb_board, sb_filter, page);
		}
		
		/// <summary>
		/// While the scoreboard is open, writes its text into render layer 0; every other layer draws
		/// nothing.
		/// </summary>
		public void Draw()
		{
			int quads = 0;
			if( sb_state != 0 ){
				quads = DrawText(quads, TEXT_TOP, manager.lb_names[sb_board]+" "+manager.lb_filter[sb_filter].ToUpper()+
					" PAGE "+(sb_page+1)+"/"+(sb_last_page+1), 1);
				for(int i=0; i<10; ++i){
					quads = DrawText(quads, TEXT_TOP+LINE_HEIGHT*(i+2), (sb_page*10+i+1)+". "+sb_names[i]+" "+sb_scores[i]+" "+sb_extras[i],
						1-scoreboard_change_fade);
				}
				quads = DrawText(quads, TEXT_TOP+LINE_HEIGHT*13, sb_status, 1);
			}
			layers[0].EndDrawing(quads);
			for(int i=1; i<layers.Length; ++i){
				layers[i].EndDrawing(0);
			}
		}
		
		/// <summary>
		/// One quad per character but spaces, from quad q on, at game y (which grows downward and is
		/// negated for the vertices). Returns the next free quad.
		/// </summary>
		private int DrawText(int q, float y, string text, float alpha)
		{
			UnityRenderLayer layer = layers[0];
			float x = TEXT_LEFT;
			foreach(char ch in text){
				if( ch != ' ' ){
					layer.MXvertices[q*4+0] = new Vector3(x, -y, 0);
					layer.MXvertices[q*4+1] = new Vector3(x+GLYPH_SIZE, -y, 0);
					layer.MXvertices[q*4+2] = new Vector3(x+GLYPH_SIZE, -y-GLYPH_SIZE, 0);
					layer.MXvertices[q*4+3] = new Vector3(x, -y-GLYPH_SIZE, 0);
					for(int k=0; k<4; ++k){
						layer.MXUVs[q*4+k] = atlas_uvs[(ch&255)*4+k];
						layer.MXcolors[q*4+k] = new Color(1, 1, 1, alpha);
					}
					++q;
				}
				x += GLYPH_SIZE;
			}
			return q;
		}
		
		/// <summary>
		/// Stores the launcher's choices under the keys that UnityLoadingScreen.Awake reads back.
		/// </summary>
		public void SaveToDevice()
		{
			PreviewLabs.PlayerPrefs.SetInt("LAUNCHER_RESOLUTION", UnityLoadingScreen.res_index);
			PreviewLabs.PlayerPrefs.SetBool("LAUNCHER_FULLSCREEN", UnityLoadingScreen.fullscreen);
			PreviewLabs.PlayerPrefs.SetBool("LAUNCHER_CUSTOM", UnityLoadingScreen.custom);
			PreviewLabs.PlayerPrefs.SetInt("LAUNCHER_CUSTOM_INDEX", UnityLoadingScreen.custom_index);
			PreviewLabs.PlayerPrefs.SetBool("LAUNCHER_BLOOM", UnityLoadingScreen.bloom);
			PreviewLabs.PlayerPrefs.SetBool("LAUNCHER_PARTICLES", UnityLoadingScreen.particles);
			PreviewLabs.PlayerPrefs.Flush();
		}
	}
}
