// Stands for UMA.UMADnaBase of the UMA avatar builder: the base of a recipe's DNA sets (body and face proportions).
namespace UMA
{
    public abstract class UMADnaBase { }
}
