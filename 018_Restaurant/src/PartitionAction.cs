/*
 * Names two partition actions, split and merge, as enum values.
 */
namespace Restaurant
{
    public enum PartitionAction
    {
        /// <summary>
        /// Value 0 makes Split the default of an uninitialized PartitionAction.
        /// </summary>
        Split = 0,
        Merge = 1,
    }
}
