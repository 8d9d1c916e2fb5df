/*
 * Builds tag-file objects that all share the settings, custom field mapper and logger given to the
 * constructor. Create returns a new empty object. Load builds one and reads the named file into it
 * before returning it. CreateWithID3v2TagModes first fills an ID3v2 mode set and passes it to the
 * new object.
 */
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Factories;
using ZalreLia.TagFormats;

namespace ZalreLia.Factories
{
    public class IMAudioFileFactory : IIMAudioFileFactory
    {
        private readonly IIMTagSettings _imTagSettings ;

        private readonly ICustomFieldMapper _customFieldMapper;

        private readonly IImTagLogger _tagLogger;

        public IMAudioFileFactory(IIMTagSettings imTagSettings, ICustomFieldMapper customFieldMapper,
            IImTagLogger tagLogger)
        {
            _imTagSettings = imTagSettings;
            _customFieldMapper = customFieldMapper;
            _tagLogger = tagLogger;
        }

        public IIMAudioFile Create()
        {
            return new IMAudioFile(_imTagSettings, _customFieldMapper, false, _tagLogger);
        }

        public IIMAudioFile Load(string filename)
        {
            // The loaded object is built with null where the other two methods pass the stored
            // logger.
            var file1 = new IMAudioFile(_imTagSettings, _customFieldMapper, false, null);
            file1.LoadFile(filename, false);
            return file1;
        }

        public IIMAudioFile CreateWithID3v2TagModes()
        {
            // All three modes are switched on before construction, so the object receives them
            // already set.
            var modes1 = new Id3V2TagModes();
            modes1.CompatibleMode = true;
            modes1.SaveId3V24 = true;
            modes1.SaveInUnicode = true;
            return new IMAudioFile(modes1, _imTagSettings, _customFieldMapper, false, _tagLogger);
        }
    }
}
