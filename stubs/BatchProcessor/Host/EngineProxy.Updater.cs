// Stands in for the batch-processing designer: the engine's named properties as the designer's add-ins read and
// write them through the proxy (the engine's settings).
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class EngineProxy
    {
        public bool TryGetEngineProperty<T>(string name, out T value)
        {
            object stored = BPEngineEx.Properties[name];
            if (stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void SetEngineProperty(string name, object value)
        {
            BPEngineEx.Properties[name] = value;
        }
    }
}
