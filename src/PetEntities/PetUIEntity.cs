namespace PixelStarships.PetEntities
{
    /// <summary>
    /// The pet as the crew's UI view shows it, beside its owner.
    /// </summary>
    public class PetUIEntity : PetEntity
    {
    }
}
