/*
 * Lists resource kinds with fixed values: Food 0, Wood 1 and Stone 2.
 */
namespace Resources {
	public enum ResourceType {
		Food = 0,
		Wood = 1,
		Stone = 2,
	}
}
