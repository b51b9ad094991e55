/*
 * Declares turning a subgroup or a setting into its localized form.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface ISettingsLocalizer
    {
        ISubGroup parsed(ISubGroup subGroup);
        ISetting parsed(ISetting setting);
    }
}
