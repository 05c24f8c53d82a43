/*
 * Create, read, update and delete access to observed objects by id. Remove and Update report
 * success through a bool, while Create returns nothing.
 */
using MideTec.BusinessLogic.Models;
using System.Collections.Generic;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface IObservableObjectProvider
    {
        IEnumerable<ObservableObjectInfo> SelectAll();

        ObservableObjectInfo SelectById(int id);

        bool Remove(int id);

        bool Update(ObservableObjectInfo objectInfo);

        void Create(ObservableObjectInfo objectInfo);
    }
}
