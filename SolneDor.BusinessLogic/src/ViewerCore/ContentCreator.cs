/*
 * Scans a directory tree depth-first and builds viewer content from whatever sequences each
 * directory holds. CreateContent walks the tree with an explicit stack, CreateAllContent probes
 * each directory for AES, DES and importer-based generic sequences, and AddContent merges contents
 * that share an ID into one entry. TryCreateSequence and CreateSequences turn the merged list into
 * a single sequence or a flat list. Directories that deny access or disappear during the walk are
 * logged and skipped, so a partial result can still come back with Error.OK.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using SolneDor.Base;
using SolneDor.DataAccess.ImageExport;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public class ContentCreator
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ContentCreator));
        private readonly IFileSystem _fileSystem;

        public ContentCreator(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Succeeds only when the whole tree yields exactly one content holding exactly one
        /// sequence; two files with different IDs give two contents and false. A non-OK result,
        /// such as the search limit, is logged, but the partial list is still checked. Any
        /// exception, including the ErrorException for a missing root, gives false with a null
        /// sequence.
        /// </summary>
        public bool TryCreateSequence(IDirectoryInfo info, out ISequence sequence)
        {
            List<Content> contents;
            try
            {
                var result = CreateContent(info);
                if (result.Result != Error.OK)
                {
                    Log.Error("TryCreateSequence", result.Result.ToString());
                }
                contents = result.ReturnValue;
            }
            catch (Exception e)
            {
                Log.Error("TryCreateSequence", e.Message);
                sequence = null;
                return false;
            }

            if (contents.Count == 1)
            {
                var sequences = contents[0].GetSequences().ToList();
                if (sequences.Count == 1)
                {
                    sequence = sequences[0];
                    return true;
                }
            }
            sequence = null;
            return false;
        }

        /// <summary>
        /// There is no try/catch here, so the ErrorException for a missing root reaches the caller.
        /// Otherwise CreateContent's error code is passed on together with whatever sequences were
        /// gathered.
        /// </summary>
        public MethodResult<List<ISequence>> CreateSequences(IDirectoryInfo info)
        {
            var contents = CreateContent(info);
            var sequences = contents.ReturnValue.SelectMany(c => c.GetSequences()).ToList();

            return new MethodResult<List<ISequence>>(contents.Result, sequences);
        }

        private MethodResult<List<Content>> CreateContent(IDirectoryInfo info)
        {
            if (!info.Exists)
            {
                throw new ErrorException(new Error(ErrorCode.GENERAL_UNEXPECTEDERROR));
            }

            var contents = new List<Content>();
            var directories = new Stack<IDirectoryInfo>();
            directories.Push(info);

            while (directories.Count > 0)
            {
                // This caps the number of pending directories, not the number visited. When it is
                // exceeded, the contents collected so far are returned with the search-timeout
                // error.
                if(directories.Count > 10000)
                {
                    return new MethodResult<List<Content>>(new Error(ErrorCode.GENERAL_RECURSIVE_SEARCH_TIMEOUT), contents);
                }
                var directory = directories.Pop();

                try
                {
                    // Files and subdirectories are guarded separately, so a directory whose files
                    // cannot be read still has its subdirectories pushed. CreateAllContent
                    // materialises the lazy generic iterator through AddRange, so file-access
                    // exceptions surface inside this try.
                    try
                    {
                        CreateAllContent(directory).ForEach(c => AddContent(contents, c));
                    }
                    catch (System.UnauthorizedAccessException e)
                    {
                        Log.Error("CreateContent", e.Message);
                    }

                    try
                    {
                        directory.GetDirectories().ForEach(d => directories.Push(d));
                    }
                    catch (System.UnauthorizedAccessException e)
                    {
                        Log.Error("CreateContent", e.Message);
                    }
                }
                catch (System.IO.DirectoryNotFoundException e)
                {
                    Log.Error("CreateContent", e.Message);
                }
            }

            return new MethodResult<List<Content>>(Error.OK, contents);
        }

        /// <summary>
        /// The first content seen with an ID is kept, and later contents with that ID only
        /// contribute their sequences. The cast holds because this method is the only way entries
        /// are added, and it adds ContentImpl.
        /// </summary>
        private void AddContent(List<Content> contents, ContentImpl content)
        {
            var existingContent = contents.Find(c => c.ID == content.ID);

            if (existingContent == null)
            {
                contents.Add(content);
            }
            else
            {
                foreach (var sequence in content.GetSequences())
                {
                    ((ContentImpl)existingContent).AddSequence(sequence);
                }
            }
        }

        /// <summary>
        /// All three probes run on every directory, in the order AES, DES, generic. One directory
        /// can therefore produce several contents.
        /// </summary>
        private IEnumerable<ContentImpl> CreateAllContent(IDirectoryInfo dir)
        {
            var allContent = new List<ContentImpl>();
            allContent.AddRange(CreateAesSolneDorContent(dir));
            allContent.AddRange(CreateDesSolneDorContent(dir));
            allContent.AddRange(CreateGenericContent(dir));
            return allContent;
        }

        /// <summary>
        /// Init on a fresh sequence decides whether the directory holds this format, so the method
        /// returns either zero or one content.
        /// </summary>
        private IEnumerable<ContentImpl> CreateAesSolneDorContent(IDirectoryInfo dir)
        {
            var allContent = new List<ContentImpl>();
            var sequence = new AesSolneDorSequence(_fileSystem);
            if (sequence.Init(dir))
            {
                allContent.Add(new ContentImpl(sequence));
            }
            return allContent;
        }

        private IEnumerable<ContentImpl> CreateDesSolneDorContent(IDirectoryInfo dir)
        {
            var allContent = new List<ContentImpl>();
            var sequence = new DesSolneDorSequence(_fileSystem);
            if (sequence.Init(dir))
            {
                allContent.Add(new ContentImpl(sequence));
            }
            return allContent;
        }

        /// <summary>
        /// A lazy iterator: each file that passes IsFileValid and for which Create returns non-null
        /// becomes its own single-sequence content.
        /// </summary>
        private static IEnumerable<ContentImpl> CreateGenericContent(IDirectoryInfo dir)
        {
            foreach (var rawDataFile in dir.GetFiles())
            {
                if (Importer.IsFileValid(rawDataFile.FullName))
                {
                    var wrapper = Importer.Create(rawDataFile.FullName);
                    if (wrapper != null)
                    {
                        yield return new ContentImpl(new GenericSequence(wrapper));
                    }
                }
            }
        }
    }

    /// <summary>
    /// ID and Alias are fixed from the first sequence. Sequences merged in later by AddContent do
    /// not change them.
    /// </summary>
    internal class ContentImpl : Content
    {
        private readonly List<ISequence> _sequences;

        public ContentImpl(ISequence seq)
        {
            _sequences = new List<ISequence>();
            ID = seq.ID;
            Alias = seq.Alias;

            AddSequence(seq);
        }

        internal void AddSequence(ISequence seq)
        {
            _sequences.Add(seq);
        }

        /// <summary>
        /// Returns a copy, so a caller enumerating it is not affected by later AddSequence calls.
        /// </summary>
        public IEnumerable<ISequence> GetSequences()
        {
            return new List<ISequence>(_sequences);
        }

        public string Alias { get; }
        public long ID { get; }
    }
}
