/// <summary>
/// Four fade behaviours: hold opaque, hold transparent, fade in, fade out.
/// </summary>
public enum FaderMode {
	StayOpaque = 0,
	StayTransparent = 1,
	FadeIn = 2,
	FadeOut = 3,
}
