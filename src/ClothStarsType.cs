/// <summary>
/// The star tags of clothes ("GymStarsX3"); a theme's stars count only at that theme's locations.
/// </summary>
public enum ClothStarsType
{
    Stars,
    GymStars,
    NightclubStars
}
