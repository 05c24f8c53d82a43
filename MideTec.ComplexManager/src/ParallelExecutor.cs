using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MideTec.ComplexManager
{
    /// <summary>
    /// Класс, позволяющий производить выполнение произвольных действий или функций с данными
    /// в нескольких потоках;
    /// </summary>
    public class ParallelExecutor
    {
        /// <summary>
        /// метод производит выполнения одного действия для всех элементов коллекции data в
        /// нескольких потоках
        /// </summary>
        /// <typeparam name="T">тип данных коллекции</typeparam>
        /// <param name="action">действие, выполняемое над всеми элементами коллекции</param>
        /// <param name="data">коллекция данных</param>
        /// <param name="parallelCount">количество параллельных потоков</param>
        public void Execute<T>(Action<T> action, IEnumerable<T> data, int parallelCount)
        {
            // Splits the items into parallelCount contiguous chunks and runs one task per chunk;
            // the call blocks until all chunks finish.
            var distributedData = DistributeData(data, parallelCount);

            var tasks = new List<Task>(parallelCount);
            for (int i = 0; i < parallelCount; i++)
            {
                // Copies the loop variable so each task reads its own chunk index rather than the
                // final value of i.
                int currentChunkIndex = i;
                var task = Task.Factory.StartNew(() =>
                {
                    foreach (var d in distributedData[currentChunkIndex])
                    {
                        action(d);
                    }
                });
                tasks.Add(task);
            }
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Выполняет функцию для всех элементов коллекции, возвращая новую коллекцию
        /// </summary>
        /// <typeparam name="T">тип данных коллекции</typeparam>
        /// <typeparam name="TResult">тип данных, возвращаемый функцией</typeparam>
        /// <param name="function">данные, выполняемый функцией</param>
        /// <param name="data">данные для выполнения функции</param>
        /// <param name="parallelCount">количество параллельных потоков</param>
        /// <returns>Коллелкция, сформированная из выполнения функции для всех элеметов коллекции data</returns>
        public IEnumerable<TResult> Execute<T, TResult>(Func<T, TResult> function, IEnumerable<T> data, int parallelCount)
        {
            var distributedData = DistributeData(data, parallelCount);
            // One slot per chunk, written by its own task only, so no locking is needed; results
            // keep the input order after concatenation.
            var outputDistributedData = new TResult[parallelCount][];

            var tasks = new List<Task>(parallelCount);
            for (var i = 0; i < parallelCount; i++)
            {
                var chunk = new DataChunk<T>
                {
                    ChunkNumber = i,
                    Data = distributedData[i]
                };
                var task = Task.Factory.StartNew((() =>
                {
                    var resultColl = new List<TResult>(chunk.Data.Count());
                    foreach (var d in chunk.Data)
                    {
                        var res = function(d);
                        resultColl.Add(res);
                    }
                    outputDistributedData[chunk.ChunkNumber] = resultColl.ToArray();
                }));
                tasks.Add(task);
            }

            Task.WaitAll(tasks.ToArray());
            IEnumerable<TResult> result = new List<TResult>();
            // Concatenation is deferred: the returned sequence is enumerated lazily over the
            // arrays filled above.
            for (int i = 0; i < outputDistributedData.Length; i++)
            {
                result = result.Concat(outputDistributedData[i]);
            }
            return result;
        } 

        /// <summary>
        /// Распределяет данные на равные части
        /// </summary>
        /// <typeparam name="T">Тип данных коллекции</typeparam>
        /// <param name="data">данные для распределения</param>
        /// <param name="chunkCount">количество частей, на которые распределяются данные</param>
        /// <returns>Массив массивов данных. Массив из chunkCount массивов</returns>
        private T[][] DistributeData<T>(IEnumerable<T> data, int chunkCount)
        {
            // Ceiling keeps every item in some chunk, e.g. 10 items over 3 chunks gives size 4 and
            // chunks of 4, 4 and 2. With more chunks than items some chunks are empty; zero
            // chunkCount divides by zero.
            var chunkSize = (int)Math.Ceiling((double)data.Count() / chunkCount);
            var result = new T[chunkCount][];
            for (int i = 0; i < chunkCount; i++)
            {
                // Re-enumerates data for every chunk, so a lazy source is evaluated chunkCount + 1
                // times.
                result[i] = data.Skip(i * chunkSize).Take(chunkSize).ToArray();
            }
            return result;
        } 

        /// <summary>
        /// Часть данных
        /// </summary>
        /// <typeparam name="T">тип данных</typeparam>
        private class DataChunk<T>
        {
            /// <summary>
            /// Номер части
            /// </summary>
            public int ChunkNumber { get; set; }

            /// <summary>
            /// Данные
            /// </summary>
            public IEnumerable<T> Data { get; set; }
        }
    }
}
