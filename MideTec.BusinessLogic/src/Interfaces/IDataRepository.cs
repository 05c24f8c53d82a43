/*
 * Generic create, read, update and delete contract for reference-type entities keyed by an int id,
 * with Save as a separate call.
 */
using System.Collections.Generic;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface IDataRepository<T> where T: class
    {
        IEnumerable<T> SelectAll();
        
        T SelectById(int id);

        void Create(T item);

        void Update(T item);

		void Delete(int id);

        void Save();
    }
}
