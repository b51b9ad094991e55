/*
 * Declares checking whether the hardware requirements of a subgroup or a setting are met.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface IRequirementVerifier
    {
        bool IsRequirementMetFor(ISubGroup subGroup);
        bool IsRequirementMetFor(ISetting setting);
    }
}
