/*
 * Creates the two repositories over one folder path and passes itself to each, so they can reach
 * each other through its properties. Save persists observable objects first, then video complexes.
 */
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;

namespace MideTec.DataRepository
{
    public class DataContext
    {
        private string contextPath;

        private IDataRepository<ObservableObjectInfo> observableObjectRepository;
        private IDataRepository<VideoComplexInfo> videoComplexRepository;

        public DataContext(string contextPath)
        {
            this.contextPath = contextPath;

            // Each repository constructor already reads, or creates empty, its data files in this
            // folder.
            observableObjectRepository = new ObservableObjectRepository(this);
            videoComplexRepository = new VideoComplexRepository(this);
        }

        public string Path { get { return contextPath; } }

        public IDataRepository<ObservableObjectInfo> ObservableObjectRepository { get { return observableObjectRepository; } }
        public IDataRepository<VideoComplexInfo> VideoComplexRepository { get { return videoComplexRepository; } }

        public void Save()
        {
            observableObjectRepository.Save();
            videoComplexRepository.Save();
        }
    }
}
