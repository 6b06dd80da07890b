/// <summary>
/// Classifies an item as either None or Gearable, the only two kinds defined.
/// </summary>
public enum ItemType {None, Gearable}
;
