namespace FxProNS
{
  public enum EffectsQuality
  {
    High,
    Normal,
    Fast,
    Fastest
  }
}
