/*
 * Holds video complexes of two models, Synenor and BSP, in one in-memory list sorted by Id, loaded
 * at construction from two encrypted files in the context folder, one per model. Create checks the
 * parent observable object through the shared DataContext and takes its id from a Sequence with
 * its own file; Update and Delete change only memory. Save splits the list by ModelId, rewrites
 * both files as tab-separated rows and rereads them, so every instance is replaced. The two models
 * use different column layouts, and each reader must match its writer in Save.
 */
using System;
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;
using System.Linq;
using System.Collections.Generic;
using MideTec.Cryptography.DES;
using MideTec.Cryptography;
using System.IO;

namespace MideTec.DataRepository
{
    public class VideoComplexRepository : IDataRepository<VideoComplexInfo>
    {
        /// <summary>
        /// Data file for Synenor-model complexes; _filePathBSP holds BSP-model ones.
        /// </summary>
        private string _filePathSynenor;
        private string _filePathBSP;

        private IEncrypter _encrypter;
        private IDecrypter _decrypter;

        private List<VideoComplexInfo> _videoComplexesInfo;

        private DataContext _context;
        private Sequence _complexSequence;

        private object _threadFileLocker = new object();
        private object _threadCollectionLocker;

        public VideoComplexRepository(DataContext context)
        {
            _filePathSynenor = Path.Combine(context.Path, "video_complexes.dat");
            _filePathBSP = Path.Combine(context.Path, "bsp_complexes.dat");

            _encrypter = new Encrypter();
            _decrypter = new Decrypter();

            _context = context;
            _videoComplexesInfo = ReadAllFromFile().ToList();

            _complexSequence = new Sequence(Path.Combine(context.Path, "complex_sequence.dat"));
            // Set after the initial read, which uses only the file lock; Create, Delete and Save
            // all need it.
            _threadCollectionLocker = new object();
        }

        public void Create(VideoComplexInfo item)
        {
            // The parent must already be in the observable object repository's memory, saved or
            // not; otherwise the item is dropped silently and its Id is left unchanged.
            var objectParents = _context.ObservableObjectRepository.SelectAll().Where(objectInfo => objectInfo.Id == item.ObjectParentId);

            if (objectParents.Count() == 0)
                return;

            // The sequence is advanced only after the parent check passes, and is written to disk
            // at once.
            item.Id = _complexSequence.GetNextValue();

            lock (_threadCollectionLocker)
                _videoComplexesInfo.Add(item);
        }

        public void Delete(int id)
        {
            lock (_threadCollectionLocker)
            {
                var deletedObject = _videoComplexesInfo.Where(info => info.Id == id).FirstOrDefault();

                if (deletedObject == null)
                    return;

                // Only this complex is removed; nothing checks or updates its parent object.
                _videoComplexesInfo.Remove(deletedObject);
            }
        }

        public void Save()
        {
            var SynenorDataString = string.Empty;
            var BSPDataString = string.Empty;

            lock (_threadCollectionLocker)
            {
                foreach (var info in _videoComplexesInfo)
                {
                    // ModelId picks both the file and the cast: 1 is written as a Synenor row, 2 as
                    // a BSP row. Any other value is left out of both files and disappears on the
                    // reload below.
                    switch (info.ModelId)
                    {
                        case (int)VideoComplexModels.Synenor:
                            {
                                // Precondition: an item with ModelId Synenor is a
                                // SynenorComplexInfo.
                                var synenorInfo = info as SynenorComplexInfo;

                                // The Synenor row has 8 columns: Id, Name, CameraIp, ControllerIp,
                                // ObjectParentId, ControllerGateway, ControllerNetMask, ModelId.
                                // ReadSynenorDatabase reads them in this order. Tabs and newlines in
                                // the name are written as spaces.
                                var itemDataSynenor = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\n",
                                    synenorInfo.Id, synenorInfo.Name?.Replace('\t', ' ').Replace('\n', ' '), synenorInfo.CameraIp, synenorInfo.ControllerIp, synenorInfo.ObjectParentId,
                                    synenorInfo.ControllerGateway, synenorInfo.ControllerNetMask, synenorInfo.ModelId);

                                SynenorDataString += itemDataSynenor;
                            }
                            break;
                        case (int)VideoComplexModels.BSP:
                            {
                                // Same precondition for BSP. The BSP row has five columns: Id,
                                // Name, CameraIp, ObjectParentId, ModelId, the order
                                // ReadBSPDatabase reads.
                                var bspInfo = info as BSPComplexInfo;

                                var itemDataBSP = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\n",
                                    bspInfo.Id, bspInfo.Name?.Replace('\t', ' ').Replace('\n', ' '), bspInfo.CameraIp, bspInfo.ObjectParentId, bspInfo.ModelId);

                                BSPDataString += itemDataBSP;
                            }
                            break;
                    }
                }

                // Only the final newline goes, so each file has one row per complex; a model with
                // no complexes gets an encrypted empty string.
                SynenorDataString = SynenorDataString.TrimEnd('\n');
                BSPDataString = BSPDataString.TrimEnd('\n');

                // Both files are rewritten on every Save, even if only one model changed, and both
                // writes run before the reload below.
                SynenorFileWriter(SynenorDataString);
                BSPFileWriter(BSPDataString);

                // Reloading re-sorts the list by Id and replaces every instance, so references
                // handed out earlier stop tracking the stored data; a null Name comes back as an
                // empty string.
                _videoComplexesInfo = ReadAllFromFile().ToList();
            }
        }

        /// <summary>
        /// Truncates or creates the Synenor file and writes the encrypted text; the file lock keeps
        /// it apart from the readers.
        /// </summary>
        private void SynenorFileWriter(string itemDataSynenor)
        {
            byte[] encodedDataSynenor = _encrypter.Encrypt(itemDataSynenor);

            lock (_threadFileLocker)
            {
                using (FileStream fs = File.Create(_filePathSynenor))
                {
                    fs.Write(encodedDataSynenor, 0, encodedDataSynenor.Length);
                }
            }
        }

        /// <summary>
        /// Same as SynenorFileWriter, for the BSP file.
        /// </summary>
        private void BSPFileWriter(string itemDataBSP)
        {
            byte[] encodedDataBSP = _encrypter.Encrypt(itemDataBSP);

            lock (_threadFileLocker)
            {
                using (FileStream fs = File.Create(_filePathBSP))
                {
                    fs.Write(encodedDataBSP, 0, encodedDataBSP.Length);
                }
            }
        }

        public IEnumerable<VideoComplexInfo> SelectAll()
        {
            lock (_threadCollectionLocker)
                return _videoComplexesInfo.ToList();
        }

        public VideoComplexInfo SelectById(int id)
        {
            lock (_threadCollectionLocker)
                return _videoComplexesInfo.Where(complexInfo => complexInfo.Id == id).FirstOrDefault();
        }

        public void Update(VideoComplexInfo item)
        {
            lock (_threadCollectionLocker)
            {
                var id = item.Id;
                var updatedItem = _videoComplexesInfo.Where(info => info.Id == id).FirstOrDefault();

                if (updatedItem == null)
                    return;

                // A complex cannot change model: a differing ModelId makes the call a no-op, as
                // does an unknown id.
                if (updatedItem.ModelId != item.ModelId)
                    return;

                // Any ModelId other than Synenor or BSP matches no case and nothing is copied.
                switch (updatedItem.ModelId)
                {
                    case (int)VideoComplexModels.Synenor:
                        Update(updatedItem as SynenorComplexInfo, item as SynenorComplexInfo);
                        break;
                    case (int)VideoComplexModels.BSP:
                        Update(updatedItem as BSPComplexInfo, item as BSPComplexInfo);
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the editable Synenor fields; Id, ObjectParentId and ModelId are never changed, so
        /// a complex cannot move to another parent. The lock is re-entered from Update on the same
        /// thread, which C# lock allows.
        /// </summary>
        private void Update(SynenorComplexInfo updatedItem, SynenorComplexInfo temp)
        {
            lock (_threadCollectionLocker)
            {
                updatedItem.Name = temp.Name;
                updatedItem.CameraIp = temp.CameraIp;
                updatedItem.ControllerGateway = temp.ControllerGateway;
                updatedItem.ControllerIp = temp.ControllerIp;
                updatedItem.ControllerNetMask = temp.ControllerNetMask;
            }
        }

        /// <summary>
        /// Copies only Name and CameraIp for a BSP complex.
        /// </summary>
        private void Update(BSPComplexInfo updatedItem, BSPComplexInfo temp)
        {
            lock (_threadCollectionLocker)
            {
                updatedItem.Name = temp.Name;
                updatedItem.CameraIp = temp.CameraIp;
            }
        }

        /// <summary>
        /// Both lists are merged and ordered by Id; the ordering is deferred until the caller's
        /// ToList.
        /// </summary>
        private IEnumerable<VideoComplexInfo> ReadAllFromFile()
        {
            List<VideoComplexInfo> listVideoInfo = new List<VideoComplexInfo>();

            listVideoInfo.AddRange(ReadSynenorDatabase());
            listVideoInfo.AddRange(ReadBSPDatabase());

            return listVideoInfo.OrderBy(x => x.Id);
        }

        private List<VideoComplexInfo> ReadSynenorDatabase()
        {
            // A missing file is created empty and gives an empty list straight away.
            if (!File.Exists(_filePathSynenor))
            {
                File.Create(_filePathSynenor).Close();
                return new List<VideoComplexInfo>();
            }

            byte[] rawData;

            lock (_threadFileLocker)
            {
                using (FileStream fs = File.OpenRead(_filePathSynenor))
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        return new List<VideoComplexInfo>();
                    }

                    rawData = new byte[fs.Length];
                    fs.Read(rawData, 0, rawData.Length);
                }
            }

            var decryptedData = _decrypter.Decrypt(rawData);

            if (string.IsNullOrEmpty(decryptedData))
                return new List<VideoComplexInfo>();

            var items = decryptedData.Split('\n');

            var listVideoComplexInfo = new List<VideoComplexInfo>();

            foreach (var item in items)
            {
                var property = item.Split('\t');

                // Columns 0 to 6 map as written by Save; column 7, the saved ModelId, is ignored
                // and the model is fixed to Synenor. Convert.ToInt32 throws on a non-numeric Id or
                // ObjectParentId, and a row with fewer than seven fields throws, stopping the
                // whole load.
                var videoComplexInfo = new SynenorComplexInfo()
                {
                    Id = Convert.ToInt32(property[0]),
                    Name = property[1],
                    CameraIp = property[2],
                    ControllerIp = property[3],
                    ObjectParentId = Convert.ToInt32(property[4]),
                    ControllerGateway = property[5],
                    ControllerNetMask = property[6],
                    ModelId = (int)VideoComplexModels.Synenor,
                };

                listVideoComplexInfo.Add(videoComplexInfo);
            }

            return listVideoComplexInfo;
        }

        private List<VideoComplexInfo> ReadBSPDatabase()
        {
            // Same missing-file handling as ReadSynenorDatabase.
            if (!File.Exists(_filePathBSP))
            {
                File.Create(_filePathBSP).Close();
                return new List<VideoComplexInfo>();
            }

            byte[] rawData;

            lock (_threadFileLocker)
            {
                using (FileStream fs = File.OpenRead(_filePathBSP))
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        return new List<VideoComplexInfo>();
                    }

                    rawData = new byte[fs.Length];
                    fs.Read(rawData, 0, rawData.Length);
                }
            }

            var decryptedData = _decrypter.Decrypt(rawData);

            if (string.IsNullOrEmpty(decryptedData))
                return new List<VideoComplexInfo>();

            var items = decryptedData.Split('\n');

            var listVideoComplexInfo = new List<VideoComplexInfo>();

            foreach (var item in items)
            {
                var property = item.Split('\t');

                // Unlike the Synenor reader, ModelId comes from column 4: a row 7, Gate, cam, 3, 2
                // gives Id 7, parent 3, ModelId 2.
                var videoComplexInfo = new BSPComplexInfo()
                {
                    Id = Convert.ToInt32(property[0]),
                    Name = property[1],
                    CameraIp = property[2],
                    ObjectParentId = Convert.ToInt32(property[3]),
                    ModelId = Convert.ToInt32(property[4]),
                };

                listVideoComplexInfo.Add(videoComplexInfo);
            }

            return listVideoComplexInfo;
        }
    }
}
