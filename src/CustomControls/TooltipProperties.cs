namespace Zennelix.CustomControls
{
  /// <summary>
  /// Sets the position of the tooltip
  /// </summary>
  public enum TooltipPosition
  {
    /// <summary>
    /// The tooltip is placed on this side of its anchor control.
    /// </summary>
    Bottom,
    Top,
    Right,
    Left
  }
    

  /// <summary>
  /// Sets the alignment of the tooltip
  /// </summary>
  public enum TooltipAlign
  {
    /// <summary>
    /// The tooltip is aligned this way along the edge it is placed on.
    /// </summary>
    Center,
    Left,
    Right
  }
}
