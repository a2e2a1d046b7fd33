// Stands for RAIN.Entities.Aspects.RAINAspect of the RAIN AI engine: a perceivable aspect of an entity. Plain data.
namespace RAIN.Entities.Aspects
{
    public class RAINAspect
    {
        public Entity Entity { get; set; }
    }
}
