namespace PixelStarships
{
    /// <summary>
    /// One entry of a reward string: a resource type, the id of what is given and how many.
    /// </summary>
    public class PSResourceGroup
    {
        public string ResourceType { get; set; }
        public int ResourceId { get; set; }
        public int Quantity { get; set; }
    }
}
