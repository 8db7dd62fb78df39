/// <summary>
/// Shared enums for avatar kinds, button behaviour, layout orientation and alignment, and the fit
/// modes that BoundsHelper.Fit takes to place a sprite inside a rect.
/// </summary>
public enum AvatarType { Narrator, Me, Doodad }
public enum ButtonMode { Press, Toggle, Manual }
public enum Orientation { Horizontal, Vertical }
public enum HorizontalAlignment { Left, Center, Right }
public enum VerticalAlignment { Top, Middle, Bottom }
public enum FitType { BestFit, FullFit, Fill, FitHeightLeft, FitHeightCenter, FitHeightRight, FitWidthTop, FitWidthMiddle, FitWidthBottom, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
