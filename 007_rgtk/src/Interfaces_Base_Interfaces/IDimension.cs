namespace GTL_commons_Interfaces { 
  //! Join together value and units of space dimensions (ex. width, height, x position, y position).
  public interface IDimension : IPropertyOwner, IEventDispatcher {
    DimensionUnit unit { get; set; }
    float value { get; set; }
    //! Convert to pixels with considerations to unit type.
    float asPixels();
  };
}
