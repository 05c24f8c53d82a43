/*
 * Create, read, update and delete access to video complexes through the abstract VideoComplexInfo
 * base, so any subtype can be passed. GetVideoComplexModels lists the model entries separately.
 */
using MideTec.BusinessLogic.Models;
using System.Collections.Generic;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface IVideoComplexProvider
    {
        IEnumerable<VideoComplexInfo> SelectAll();

        VideoComplexInfo SelectById(int id);

        bool Remove(int id);

        bool Update(VideoComplexInfo videoComplexInfo);

        bool Create(VideoComplexInfo videoComplexInfo);

		IEnumerable<VideoComplexModel> GetVideoComplexModels();
	}
}
