/*
 * Plays the game's sound effects and its one looping music track through Unity audio. Each effect
 * plays at its entry in a per-index volume table times volume_fx. Music volume is a per-track base
 * times a softening factor. InitAudio must run before any other call, because it creates the music
 * source and filter and fills both volume tables. Tracks 1 to 4 form a gameplay rotation, and
 * ContinueMusic moves it on each time a track loops back to its start.
 */
using UnityEngine;

public class UnityAudioLayer : MonoBehaviour
{
	private const float SOUND_VOLUME_MODIFIER = 1.0f; //used for mixing
	/// <summary>
	/// Scales every music base volume in InitMusic, so 0.43 becomes 0.387. AdjustMusicFilter also
	/// uses it as the upper clamp for the filter amount.
	/// </summary>
	private const float MUSIC_VOLUME_MODIFIER = 0.9f; //used for mixing
	
	/// <summary>
	/// Game positions have y growing downward and are placed with y negated, so the point (640,
	/// 360) in game space sits at (640, -360) in the world.
	/// </summary>
	private const float CAM_CENTER_X = 640;
	private const float CAM_CENTER_Y = -360;
	
	//references
	private AudioSource music_source;
	private AudioLowPassFilter music_filter;

	//instance variables
	public AudioClip[] sound_effects;
	private float[] sound_effects_volume;

	public int current_track;
	public float current_filter;
	public float current_filter2;
	public int music_was_playing;
	/// <summary>
	/// Set once the track is past 0.5 s, so ContinueMusic can tell a loop wrapping to its start
	/// from a track that has only just started.
	/// </summary>
	public bool ready_to_skip;
	
	private float x_offset, y_offset, x_scale, y_scale;
	public float volume_fx;
	
	public bool music_enabled;
	
	public Vector3 camera_pos;
	
	public AudioClip[] music_clips;
	private float[] music_clips_volume;
	
	public float ff_soften;
	
	public bool music_cycle;
	/// <summary>
	/// Rotation slot from 0 to 3, played as track 1 plus this value. Because it starts at 3, the
	/// first advance wraps to 0 and plays track 1.
	/// </summary>
	public int gameplay_cycle;
	
	/// <summary>
	/// Defaults for a MonoBehaviour, which Unity may replace with serialized inspector values for
	/// public fields. The array sizes 37 and 6 match the loops and index checks below.
	/// </summary>
	public UnityAudioLayer()
	{
		x_offset = CAM_CENTER_X;
		y_offset = CAM_CENTER_Y;
		x_scale = 1.0f;
		y_scale = 1.0f;
		volume_fx = 1.0f;
		music_enabled = true;
		camera_pos = Vector3.zero;
		sound_effects = new AudioClip[37];
		sound_effects_volume = new float[37];
		music_clips = new AudioClip[6];
		music_clips_volume = new float[6];
		ff_soften = 1.0f;
		music_cycle = true;
		gameplay_cycle = 3;
	}
	
	/// <summary>
	/// InitMusic comes first because it creates the source and filter that every later music call
	/// uses.
	/// </summary>
	public void InitAudio()
	{
		this.InitMusic();
		this.InitVolumeLevels();
		this.UpdateCamera();
	}
	
	public void UpdateCamera()
	{
		camera_pos.x = CAM_CENTER_X;
		camera_pos.y = CAM_CENTER_Y;
	}
	
	public void InitVolumeLevels()
	{
		sound_effects_volume[ 0] = 0.80f; //HUMAN_WEAPON_CHARGE
		sound_effects_volume[ 1] = 0.80f; //HUMAN_WEAPON_DIE         
		sound_effects_volume[ 2] = 0.80f; //HUMAN_WEAPON_SHOOT 1      
		sound_effects_volume[ 3] = 0.80f; //HUMAN_WEAPON_SHOOT 2       
		sound_effects_volume[ 4] = 0.70f; //BOT_WEAPON_BEAM      
		sound_effects_volume[ 5] = 0.65f; //BOT_WEAPON_BEAM             
		sound_effects_volume[ 6] = 0.70f; //BOT_WEAPON_SHOCK      
		sound_effects_volume[ 7] = 0.60f; //BOT_WEAPON_SIEGE      
		sound_effects_volume[ 8] = 0.55f; //BOT_SPAWN_IN         
		sound_effects_volume[ 9] = 0.65f; //ORGANIC_DIE          
		sound_effects_volume[10] = 0.48f; //BOT_GENERIC_EXPLODE 
		sound_effects_volume[11] = 0.40f; //BOT_SMALL_EXPLODE 
		sound_effects_volume[12] = 0.40f; //BOT_MEDIUM_EXPLODE 
		sound_effects_volume[13] = 0.48f; //FIREBOMB_EXPLODE 
		sound_effects_volume[14] = 0.51f; //BOT_BIG_EXPLODE
		sound_effects_volume[15] = 0.32f; //ORGANIC_SPLAT      
		sound_effects_volume[16] = 0.32f; //ORGANIC_SPLAT            
		sound_effects_volume[17] = 0.40f; //BUGE_SPAWN_IN  
		sound_effects_volume[18] = 0.40f; //MUNCHY_SPAWN_IN        
		sound_effects_volume[19] = 0.80f; //HUMAN_HEART       
		sound_effects_volume[20] = 0.80f; //HUMAN_HEARTS                
		sound_effects_volume[21] = 0.80f; //HUMAN_HIT_HURT     
		sound_effects_volume[22] = 0.90f; //MUSIC_WAVES                 
		sound_effects_volume[23] = 0.90f; //MUSIC_PURSUIT      
		sound_effects_volume[24] = 1.00f; //BARRIER_UP         
		sound_effects_volume[25] = 1.00f; //BARRIER_DOWN                 
		sound_effects_volume[26] = 0.60f; //ENTROPY_POWERUP    
		sound_effects_volume[27] = 0.85f; //WARNING            
		sound_effects_volume[28] = 0.65f; //MUSIC_ROLL_UP      
		sound_effects_volume[29] = 0.55f; //DENY               
		sound_effects_volume[30] = 0.55f; //ACCEPT                     
		sound_effects_volume[31] = 0.55f; //TICK			 
		sound_effects_volume[32] = 0.55f; //TACK			 
		sound_effects_volume[33] = 0.55f; //TOCK			 
		sound_effects_volume[34] = 0.58f; //COLLECT_POINTS          
		sound_effects_volume[35] = 0.75f; //BIG_LEVELUP   
		sound_effects_volume[36] = 0.75f; //SMALL_LEVELUP 
	
		for(int i=0; i<37; ++i){
			sound_effects_volume[i] *= SOUND_VOLUME_MODIFIER;
		}
	}

	/// <summary>
	/// A cue at game (100, 200) sounds at world (100, -200, 0). Indices of 37 or more are ignored.
	/// </summary>
	public void PlayCuePos(int effect, Vector2 pos)
	{
		Vector3 pos3 = new Vector3(pos.x, -pos.y, 0);
		if( effect < 37 ){
			AudioSource.PlayClipAtPoint(sound_effects[effect], pos3, sound_effects_volume[effect]*volume_fx);
		}
	}
	
	public void PlayCue(int effect)
	{
		if( effect < 37 ){
			AudioSource.PlayClipAtPoint(sound_effects[effect], camera_pos, sound_effects_volume[effect]*volume_fx);
		}
	}
	
	public void PlayCueVolume(int effect, Vector2 pos, float volume)
	{
		Vector3 pos3 = new Vector3(pos.x, -pos.y, 0);
		if( effect < 37 ){
			AudioSource.PlayClipAtPoint(sound_effects[effect], pos3, sound_effects_volume[effect]*volume*volume_fx);
		}
	}
	
	/// <summary>
	/// Builds a throwaway AudioSource because PlayClipAtPoint cannot change pitch. Pitch is an
	/// offset, so 0 plays at normal speed. The object is destroyed after the clip's length divided
	/// by the pitch, when a slowed or quickened sound ends.
	/// </summary>
	public void PlayCuePitchedVolume(int effect, float pitch, float volume)
	{
		GameObject someSound = new GameObject("Pitched Sound effect");
		someSound.transform.position = camera_pos;
		AudioSource aSource = someSound.AddComponent<AudioSource>();
		aSource.clip   = sound_effects[effect];
		aSource.volume = sound_effects_volume[effect]*volume*volume_fx;
		aSource.loop   = false;
		aSource.pitch  = 1.0f+pitch;
		aSource.Play();
	    Destroy(someSound, sound_effects[effect].length/aSource.pitch);
	}

	
	/////////////////////////////////////////////
	//Music functions

	public void InitMusic()
	{
		music_source = gameObject.AddComponent< AudioSource >();
		music_source.priority = 0;
		music_filter = gameObject.AddComponent<AudioLowPassFilter>();
		current_track = -1;
		
		music_clips_volume[1] = 0.41f;
		music_clips_volume[2] = 0.39f;
		music_clips_volume[3] = 0.39f;
		music_clips_volume[4] = 0.39f;
		music_clips_volume[0] = 0.43f;
		music_clips_volume[5] = 0.45f;
		
		for(int i=0; i<6; ++i){
			music_clips_volume[i] *= MUSIC_VOLUME_MODIFIER;
		}
	}

	/// <summary>
	/// Restarts the selected track from the beginning, looping, and reapplies current_filter to it.
	/// With music off it only stops playback. current_track must already be a valid index.
	/// </summary>
	public void PlayCurrentTrack()
	{
		if( music_enabled )
		{	
			if( music_source.isPlaying ){
				music_source.Stop();
			}
			
			music_source.clip   = music_clips[current_track];
			music_source.volume = music_clips_volume[current_track];
			music_source.loop   = true;
			music_was_playing = 10;
			music_source.Play();
			
			AdjustMusicFilter(current_filter);
		}
		else if( music_source.isPlaying ){
			music_source.Stop();
		}
	}
	
	public void StopMusic()
	{
		if( music_source.isPlaying ){
			music_source.Stop();
		}
	}
	
	public void AdjustMusicVolume(float volume)
	{
		music_source.volume = music_clips_volume[current_track]*volume;
	}
		
	/// <summary>
	/// Moves current_filter toward the target, which is clamped to 0 to 0.9, by at most 0.025 down
	/// or 0.05 up per call. Going from 0 to 0.9 therefore takes 18 calls, and coming back takes 36.
	/// At 0.9 the pitch is 0.55, the cutoff is 22000-21600 = 400 Hz and the resonance is 2.8.
	/// </summary>
	public void AdjustMusicFilter(float filter)
	{
		filter = Mathf.Clamp(filter, 0.0f, MUSIC_VOLUME_MODIFIER);
		if( filter < current_filter ){
			current_filter = Mathf.Max( current_filter-0.025f, filter );
			current_filter = Mathf.Max( 0, current_filter );
		}
		else{
			current_filter = Mathf.Min( current_filter+0.05f, filter );
		}
		
		music_source.pitch = 1.0f - current_filter*0.5f;
		music_filter.cutoffFrequency  = 22000-current_filter*24000;
		music_filter.lowpassResonaceQ = 1.0f + current_filter*2.0f;
	}
	
	public void PauseMusic()
	{
		if( music_source != null ){
			music_source.Pause();
		}
	}
	
	public void UnPauseMusic()
	{
		if( music_source != null && !music_source.isPlaying ){
			music_source.Play();
		}
	}
	
	public void FastForwardMusic(float amount)
	{
		music_source.time += amount;
		ff_soften = 0.45f;
		this.AdjustMusicVolume(ff_soften);
	}
	
	public void RewindMusic(float amount)
	{
		music_source.time -= amount;
		ff_soften = 0.45f;
		this.AdjustMusicVolume(ff_soften);
	}
	
	/// <summary>
	/// Maps an input of 0 to 2 onto the filter. Input 2 gives 0 and a 22000 Hz cutoff. Input 1
	/// gives 0.5, then 1-0.25 = 0.75, a 6250 Hz cutoff and resonance 2.5. Input 0 gives a 1000 Hz
	/// cutoff. It sets the filter at once and leaves current_filter unchanged.
	/// </summary>
	public void CustomFilter( float filter )
	{
		filter = ( 2-filter) * 0.5f;
		filter = 1 - (1-filter)*(1-filter);
		music_filter.cutoffFrequency  = 22000-filter*21000;
		music_filter.lowpassResonaceQ = 1.0f + filter*2.0f;
	}
	
	/// <summary>
	/// Input 1 plays at normal pitch and input 0 at half pitch. Each call also raises ff_soften by
	/// 0.05 up to 1, so after a fast-forward drops it to 0.45, the volume is back to full after 11
	/// calls.
	/// </summary>
	public void CustomPitch( float pitch )
	{
		pitch = 0.5f + 0.5f*pitch;
		music_source.pitch = pitch;
		ff_soften = Mathf.Min(1.0f, ff_soften+0.05f);
		AdjustMusicVolume(ff_soften);
	}
	
	/// <summary>
	/// A request for the track already selected does nothing, so callers can repeat it every frame
	/// without restarting the music.
	/// </summary>
	public void PlayMusic(int track)
	{
		if( track != current_track )
		{
			Debug.Log( "PLAY MUSIC " + track );
			current_track = track; 
			this.PlayCurrentTrack();
		}
	}
	
	/// <summary>
	/// Meant to be called repeatedly. Once the track passes 0.5 s, ready_to_skip is set. When the
	/// looping track next falls back under 0.5 s with the flag set, the next gameplay track starts,
	/// unless the track is 0 or 5 or music_cycle is off. The flag is cleared either way, so one
	/// wrap gives at most one advance.
	/// </summary>
	public void ContinueMusic()
	{
		if( music_enabled )
		{
			if(music_source.time < 0.5f)
			{
				if(ready_to_skip && current_track != 0 && current_track != 5)
				{
					if( music_cycle ){
						gameplay_cycle = (gameplay_cycle+1)%4;
			    		PlayMusic(1+gameplay_cycle);
					}
					ready_to_skip = false;
				}
			}
			else
			{
				ready_to_skip = true;
			}
		}
	}
	
	public void PlayNextGameplayTrack()
	{
		gameplay_cycle = (gameplay_cycle+1)%4;
		PlayMusic(1+gameplay_cycle);
	}
	
	public void PlayGameplayTrack()
	{
		PlayMusic(1+gameplay_cycle);
	}
}
