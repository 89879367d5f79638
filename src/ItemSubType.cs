/*
 * Defines equipment slot values; None is 0 and so the default.
 */
namespace PixelStarships
{
    public enum ItemSubType
    {
        None, EquipmentHead, EquipmentBody, EquipmentLeg, EquipmentWeapon, EquipmentAccessory, EquipmentPet
    }
}
