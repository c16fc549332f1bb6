using Android.Content;

namespace garsaro.shared
{
    public interface IActivityResultReceiver
    {
        void OnActivityResult(int requestCode, int resultCode, Intent data);
    }
}
