// Stands in for the PetaPoco types that the vendored interfaces in PetaPoco.cs name and no code
// of this part uses (PetaPoco is not served by any registry).
namespace PetaPoco
{
    public interface IQuery
    {
    }

    public interface ITransactionAccessor
    {
    }

    public interface IMapper
    {
    }

    public interface IProvider
    {
    }

    public interface ITransaction
    {
    }

    public class Sql
    {
    }
}
