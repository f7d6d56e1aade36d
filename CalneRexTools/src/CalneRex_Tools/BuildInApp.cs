/*
 * Plain data holder with four string properties for one built-in app entry.
 */
namespace QuadaTra.DataSource
{
    public class BuildInApp
    {
        public string Image { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LaunchForm { get; set; }
    }
}
