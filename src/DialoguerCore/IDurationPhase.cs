/*
 * Requires implementers to provide waitComplete, a parameterless method with no result.
 */
namespace DialoguerCore {
	public interface IDurationPhase {
		void waitComplete();
	}
}
