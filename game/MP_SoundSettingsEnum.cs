/// <summary>
/// Defines additive or subtractive sound pocket types and which channels, effects or music, ducking
/// affects.
/// </summary>
public enum SoundPocketType {
	Additive,
	Subtractive
};

public enum SoundDuckingSetting
{
	DoNotDuck,
	OnlyDuckSFX,
	OnlyDuckMusic,
	DuckAll,
};
