namespace RGSS_XNA {
	/// <summary>
	/// Default fog settings for maps.
	/// </summary>
	public static class PPVXAce_General_Configs {
		//-------------------------------
		//fog settings
		//-------------------------------
		public const string           Fog_Filename       = "Fog01"	   ;	//Fog graphics
		public const int              Fog_Hue            = 0      	   ;	//Fog hue
		/// <summary>
		/// Opacity is on a 0 to 255 scale, so 128 is about half opaque.
		/// </summary>
		public const float            Fog_Opacity        = 128    	   ;	//Fog opacity
		public const int              Fog_Blend_Type     = 1     	   ;	//Fog blend type
		public const float            Fog_Zoom           = 1 	       ;	//Fog zoom
		public const int              Fog_SpeedX		 = 4	       ;	//Fog move speed X
		public const int              Fog_SpeedY		 = 4	       ;	//Fog move speed Y
		public const bool             Fog_Visible        = true         ;	//Is this fog visible by default?
    }
}
