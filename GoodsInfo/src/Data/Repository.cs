/*
 * Base for repositories: stores the PetaPoco Database that each derived repository runs its
 * queries through.
 */
using System.Data.SqlClient;
using GoodsInfo.Extention;
using PetaPoco;

namespace GoodsInfo.Data
{
    public class Repository
    {
        protected readonly Database Db;

        public Repository(Database database)
        {
            Db = database;
        }
    }
}
