// Stands for RAIN.Core.CustomAIElement of the RAIN AI engine: the base of a custom AI element. Its AIRig calls AIInit
// once when it starts, then Pre and Post on every AI update.
namespace RAIN.Core
{
    public class CustomAIElement
    {
        /// <summary>The AI this element belongs to.</summary>
        public AI AI { get; set; }

        public virtual void AIInit() { }

        public virtual void Pre() { }

        public virtual void Post() { }
    }
}
