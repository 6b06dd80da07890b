/*
 * Defines shared enums for movement directions and for the special areas Pub and Elevator.
 */
namespace CustomGlobalEnums {
	public enum DirectionsEnum { Left, Right, Up, Down, None };
	public enum SpecialAreasEnum { None, Pub, Elevator };
}
