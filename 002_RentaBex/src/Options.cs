/*
 * Typed wrappers over PlayerPrefs. Each static param holds a key and a default value. Reads fall
 * back to the default when the key is absent, and writes go straight to PlayerPrefs. A param
 * converts implicitly to its value type, so it can be used as a plain bool or float. Save flushes
 * PlayerPrefs to storage.
 */
using UnityEngine;

public static class Options
{
	public static void Save()
	{
		PlayerPrefs.Save();
	}

	public abstract class BaseParam<T>
	{
		public readonly string name;
		public readonly T defaultValue;
		public abstract T Value
		{
			get;
			set;
		}

		public BaseParam( string name, T defaultValue )
		{
			this.name = name;
			this.defaultValue = defaultValue;
		}
		/// <summary>
		/// True once the key has been written with any type.
		/// </summary>
		public bool HasValue { get { return PlayerPrefs.HasKey( name ); } }

		/// <summary>
		/// Each conversion reads PlayerPrefs again; e.g. if( Options.lowQuality ) reads the stored
		/// int at that moment.
		/// </summary>
		public static implicit operator T( BaseParam<T> param )
		{
			return param.Value;
		}
	}

	public class BoolParam : BaseParam<bool>
	{
		public BoolParam( string name, bool defaultValue = false )
			: base( name, defaultValue )
		{ }
		#region implemented abstract members of BaseParam

		public override bool Value
		{
			get
			{
				// Booleans are stored as the ints 1 and 0. The -1 fallback marks an unset key, so
				// the default applies, and any stored value other than 1 reads as false.
				int i = PlayerPrefs.GetInt( name, -1 );
				if( i == -1 ) return defaultValue;
				return i == 1;
			}
			set
			{
				PlayerPrefs.SetInt( name, ( value ? 1 : 0 ) );
			}
		}

		#endregion
	}

	public class IntParam : BaseParam<int>
	{
		public IntParam( string name, int defaultValue = 0 )
			: base( name, defaultValue )
		{ }
		#region implemented abstract members of BaseParam

		public override int Value
		{
			get
			{
				return PlayerPrefs.GetInt( name, defaultValue );
			}
			set
			{
				PlayerPrefs.SetInt( name, value );
			}
		}
		#endregion
	}

	public class FloatParam : BaseParam<float>
	{
		public FloatParam( string name, float defaultValue = 0.0f )
			: base( name, defaultValue )
		{ }
		#region implemented abstract members of BaseParam

		public override float Value
		{
			get
			{
				return PlayerPrefs.GetFloat( name, defaultValue );
			}
			set
			{
				PlayerPrefs.SetFloat( name, value );
			}
		}
		#endregion
	}

	public class StringParam : BaseParam<string>
	{
		public StringParam( string name, string defaultValue = "" )
			: base( name, defaultValue )
		{ }
		#region implemented abstract members of BaseParam

		public override string Value
		{
			get
			{
				return PlayerPrefs.GetString( name, defaultValue );
			}
			set
			{
				PlayerPrefs.SetString( name, value );
			}
		}
		#endregion
	}


	/// <summary>
	/// These strings are the PlayerPrefs keys, so changing one makes existing stored values read as
	/// the default.
	/// </summary>
	public static readonly BoolParam autoSkipCombat = new BoolParam( "autoSkipCombat" );
	public static readonly BoolParam disableAnimation = new BoolParam( "disableAnimation" );
	public static readonly BoolParam lowQuality = new BoolParam( "lowQuality" );
	public static readonly BoolParam staticCameraMode = new BoolParam( "staticCameraMode" );
	public static readonly BoolParam hoverZoomMode = new BoolParam( "hoverZoomMode" );
	public static readonly FloatParam musicVolume = new FloatParam( "musicVolume", 0.5f );
	public static readonly FloatParam audioVolume = new FloatParam( "audioVolume", 0.8f );
	public static readonly FloatParam zoomSensitivity = new FloatParam( "zoomSensitivity", 100.0f );
	public static readonly BoolParam showFriendsOnly = new BoolParam( "showFriendsOnly", false );
	public static readonly FloatParam uiScale = new FloatParam( "uiScale", 0.6f );
}
