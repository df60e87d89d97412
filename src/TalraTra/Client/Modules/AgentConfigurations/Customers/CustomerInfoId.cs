/*
 * Wraps an integer identifier in a record compared by value.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers {
    public record CustomerInfoId(int Value) {
        /// <summary>
        /// Any CustomerInfoId(0) equals this shared instance.
        /// </summary>
        public static CustomerInfoId EMPTY = new CustomerInfoId(0);
    }

}
