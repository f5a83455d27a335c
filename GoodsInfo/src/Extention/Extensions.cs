/*
 * Turns a data reader into a lazy sequence: each row is read and projected only when the sequence
 * is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GoodsInfo.Extention
{
    public static class Extensions
    {
    	public static IEnumerable<T> Select<T>(this SqlDataReader reader, Func<SqlDataReader, T> projection)
		{
			while (reader.Read())
			{
				yield return projection(reader);
			}
		}

    }
}
