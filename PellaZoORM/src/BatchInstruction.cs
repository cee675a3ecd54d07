using System.Data.SqlClient;



using PellaZo.Common;

namespace PellaZo.ORM
{
}
