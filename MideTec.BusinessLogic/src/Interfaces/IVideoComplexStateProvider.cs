/*
 * Read-only access to VideoComplexState records, either all of them or one by complex id.
 */
using MideTec.BusinessLogic.Models;
using System.Collections.Generic;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface IVideoComplexStateProvider
    {
        IEnumerable<VideoComplexState> SelectAll();
        VideoComplexState SelectById(int videoComplexId);
    }
}
