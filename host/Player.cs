// The start: it does the Unity player's part and no more. It lays out the two scenes the scripts
// expect (0, the launcher; 1, the game), runs frames, and takes typed clicks and keys.
using System;
using System.Reflection;
using UnityEngine;

public static class Player
{
	private const int NUM_RENDER_LAYERS = 3;

	/// <summary>
	/// args: the display's modes, smallest first, such as 1280x720 1920x1080.
	/// </summary>
	public static void Main(string[] args)
	{
		LoadLauncher(args);
		Command("frames 1");
		string line;
		while( (line = Console.ReadLine()) != null && Command(line) ){
		}
		Call("OnApplicationQuit");
	}

	/// <summary>
	/// Scene 0: the launcher.
	/// </summary>
	public static void LoadLauncher(params string[] modes)
	{
		if( modes.Length > 0 ){
			Screen.resolutions = Array.ConvertAll(Array.ConvertAll(modes, mode => mode.Split('x')), size => new Resolution{
				width = int.Parse(size[0]), height = int.Parse(size[1]) });
		}
		GameObject.scene.Clear();
		UnityLoadingScreen launcher = new GameObject("Launcher").AddComponent<UnityLoadingScreen>();
		launcher.gui_skin = new GUISkin();
		launcher.bg_texture = new Texture2D();
		Call("Awake");
	}

	/// <summary>
	/// Scene 1: the audio layer with silent placeholder clips, the camera, the render layers and the
	/// manager, whose Awake starts the game.
	/// </summary>
	public static void LoadGame()
	{
		GameObject.scene.Clear();
		Application.level_asked = -1;
		UnityAudioLayer audio = new GameObject("AudioLayer").AddComponent<UnityAudioLayer>();
		for(int i=0; i<audio.sound_effects.Length; ++i){
			audio.sound_effects[i] = new AudioClip{ name = "effect "+i, length = 1 };
		}
		for(int i=0; i<audio.music_clips.Length; ++i){
			audio.music_clips[i] = new AudioClip{ name = "music "+i, length = 60 };
		}
		GameObject camera = new GameObject("Main Camera");
		camera.transform.position = new Vector3(640, -360, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<BloomFlares>();
		camera.AddComponent<UnityCamera>();
		GameObject holder = new GameObject("Manager");
		holder.AddComponent<BoxCollider>();
		UnityManager manager = holder.AddComponent<UnityManager>();
		manager.render_layer = new GameObject[NUM_RENDER_LAYERS];
		manager.render_layer_script = new UnityRenderLayer[NUM_RENDER_LAYERS];
		for(int i=0; i<NUM_RENDER_LAYERS; ++i){
			manager.render_layer[i] = new GameObject("RenderLayer"+i);
			manager.render_layer_script[i] = manager.render_layer[i].AddComponent<UnityRenderLayer>();
			manager.render_layer_script[i].material = new Material();
		}
		Call("Awake");
	}

	/// <summary>
	/// Runs one typed command, then prints what the scene shows. Answers false on quit.
	/// </summary>
	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(' ', 2);
		int frames;
		KeyCode key;
		if( words[0] == "quit" ){
			return false;
		}
		else if( words[0] == "click" && words.Length == 2 ){
			GUI.click = words[1];
			Frame();
		}
		else if( words[0] == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out key) ){
			Input.keys_down.Add(key);
			Frame();
		}
		else if( words[0] == "frames" && words.Length == 2 && int.TryParse(words[1], out frames) ){
			for(int i=0; i<frames; ++i){
				Frame();
			}
		}
		else{
			Console.WriteLine("commands: click LABEL, key NAME (" + string.Join(", ", Enum.GetNames(typeof(KeyCode))) + "), frames N, quit");
			return true;
		}
		foreach(string widget in GUI.widgets){
			Console.WriteLine("  "+widget);
		}
		foreach(GameObject g in GameObject.scene){
			UnityRenderLayer layer = (UnityRenderLayer)g.GetComponent(typeof(UnityRenderLayer));
			if( layer != null ){
				Console.WriteLine("  "+g.name+": "+layer.quadIndex+" quads");
			}
		}
		return true;
	}

	/// <summary>
	/// One frame at 60 per second: Update, LateUpdate and OnGUI of every script that has them, then
	/// the scene that LoadLevel asked for.
	/// </summary>
	private static void Frame()
	{
		Time.Advance(1.0f/60);
		Call("Update");
		Call("LateUpdate");
		GUI.widgets.Clear();
		Call("OnGUI");
		GUI.click = null;
		Input.keys_down.Clear();
		if( Application.level_asked == 1 ){
			LoadGame();
		}
	}

	public static void Call(string method)
	{
		foreach(GameObject g in GameObject.scene.ToArray()){
			foreach(Component c in g.components.ToArray()){
				MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
				if( m != null ){
					m.Invoke(c, null);
				}
			}
		}
	}
}
