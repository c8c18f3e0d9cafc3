/// <summary>
/// All possible food types
/// </summary>
public enum GrFoodType { FRUIT, VEGGIE, FOOD, CANDY, NUMFOODTYPES, NA }
