// Stands for UMA.UMADnaBase of the UMA avatar builder: a set of DNA values (body and face proportions, 0..1) read and
// written by index.
namespace UMA
{
    public abstract class UMADnaBase
    {
        public abstract int Count { get; }

        public abstract float GetValue(int index);

        public abstract void SetValue(int index, float value);
    }
}
