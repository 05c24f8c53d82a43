/*
 * Keeps the observable objects in an in-memory list that is loaded from an encrypted file in the
 * context folder when the repository is built. Create, Update and Delete change only that list;
 * Save writes the whole list back as tab-separated lines and then reloads it, replacing every
 * object instance. Ids come from a Sequence whose counter lives in its own encrypted file.
 * Deleting an object also deletes its video complexes through the shared DataContext.
 */
using System;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;
using MideTec.Cryptography;
using MideTec.Cryptography.DES;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace MideTec.DataRepository
{
    public class ObservableObjectRepository : IDataRepository<ObservableObjectInfo>
    {
        private string _filePath;
        private DataContext _context;

        private IEncrypter _encrypter;
        private IDecrypter _decrypter;

        /// <summary>
        /// Live objects: SelectById returns entries from this list, so a caller's changes reach the
        /// next Save until a Save replaces the list.
        /// </summary>
        private List<ObservableObjectInfo> _observableObjectsInfo;
        private Sequence _objectSequence;

        private object _threadFileLocker = new object();
        private object _threadCollectionLocker = new object();


        public ObservableObjectRepository(DataContext context)
        {
            _filePath = Path.Combine(context.Path, "observable_objects.dat");

            _encrypter = new Encrypter();
            _decrypter = new Decrypter();

            _context = context;
            // Needs _filePath and _decrypter set above; creates an empty data file if none exists.
            _observableObjectsInfo = ReadAllFromFile().ToList();

            _objectSequence = new Sequence(Path.Combine(context.Path, "object_sequence.dat"));
        }

        public void Create(ObservableObjectInfo item)
        {
            // The sequence advances and is written to disk here, so an item that is never saved
            // still uses up its id. Any Id already on the item is overwritten.
            item.Id = _objectSequence.GetNextValue();

            lock (_threadCollectionLocker)
                _observableObjectsInfo.Add(item);
        }

        public void Delete(int id)
        {
            lock (_threadCollectionLocker)
            {
                var deletedObject = _observableObjectsInfo.Where(info => info.Id == id).FirstOrDefault();

                if (deletedObject == null)
                    return;

                // Child complexes are matched by ObjectParentId and removed from the video
                // repository's memory only; they leave its file on that repository's Save.
                var videosIds = _context.VideoComplexRepository.SelectAll().Where(complexInfo => complexInfo.ObjectParentId == deletedObject.Id)
                    .Select(complexInfo => complexInfo.Id).ToArray();

                for (var i = 0; i < videosIds.Length; i++)
                {
                    _context.VideoComplexRepository.Delete(videosIds[i]);
                }

                _observableObjectsInfo.Remove(deletedObject);
            }
        }

        public void Save()
        {
            var completeDataString = string.Empty;

            lock (_threadCollectionLocker)
            {
                foreach (var info in _observableObjectsInfo)
                {
                    // Tabs and newlines in the name are written as spaces, so each site stays one
                    // line of two fields.
                    var itemData = string.Format("{0}\t{1}\n", info.Id, info.Name?.Replace('\t', ' ').Replace('\n', ' '));
                    completeDataString += itemData;
                }

                // For objects (1, A) and (2, B) this yields 1, tab, A, newline, 2, tab, B with no
                // trailing newline; an empty list leaves an empty string.
                completeDataString = completeDataString.TrimEnd('\n');

                byte[] encodedData = _encrypter.Encrypt(completeDataString);

                lock (_threadFileLocker)
                {
                    using (FileStream fs = File.Create(_filePath))
                    {
                        fs.Write(encodedData, 0, encodedData.Length);
                    }
                }

                // Rereading turns a null Name into an empty string and gives callers new
                // instances, so objects obtained earlier no longer track the stored list.
                _observableObjectsInfo = ReadAllFromFile().ToList();
            }
        }

        public IEnumerable<ObservableObjectInfo> SelectAll()
        {
            lock (_threadCollectionLocker)
                return _observableObjectsInfo.ToList();
        }

        public ObservableObjectInfo SelectById(int id)
        {
            lock (_threadCollectionLocker)
                return _observableObjectsInfo.Where(info => info.Id == id).FirstOrDefault();
        }

        public void Update(ObservableObjectInfo item)
        {
            lock (_threadCollectionLocker)
            {
                var id = item.Id;
                var updatedItem = _observableObjectsInfo.Where(info => info.Id == id).FirstOrDefault();

                if (updatedItem == null)
                    return;

                // Only Name is copied; Id keeps the stored value.
                updatedItem.Name = item.Name;
            }
        }

        private IEnumerable<ObservableObjectInfo> ReadAllFromFile()
        {
            // The file is created empty on first use, which the zero-length check below turns into
            // an empty list.
            if (!File.Exists(_filePath))
                File.Create(_filePath).Close();

            byte[] rawData;

            lock (_threadFileLocker)
            {
                using (FileStream fs = File.OpenRead(_filePath))
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        return new List<ObservableObjectInfo>();
                    }

                    rawData = new byte[fs.Length];
                    fs.Read(rawData, 0, rawData.Length);
                }
            }

            var decryptedData = _decrypter.Decrypt(rawData);

            if (string.IsNullOrEmpty(decryptedData))
                return new List<ObservableObjectInfo>();

            var items = decryptedData.Split('\n');

            var listObservableObjectInfo = new List<ObservableObjectInfo>();

            foreach (var item in items)
            {
                // Each line needs at least two tab-separated fields; Save keeps tabs and newlines
                // out of the name.
                var property = item.Split('\t');

                // Convert.ToInt32 throws on a non-numeric first field, so a malformed line stops
                // the whole load, and the constructor with it.
                var observableObjectInfo = new ObservableObjectInfo()
                {
                    Id = Convert.ToInt32(property[0]),
                    Name = property[1]
                };

                listObservableObjectInfo.Add(observableObjectInfo);
            }

            return listObservableObjectInfo;
        }
    }
}
