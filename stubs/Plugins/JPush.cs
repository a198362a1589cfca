// Stand-in for the JPush push-service plug-in: Init only records the receiving object's name.
namespace JPush
{
    public static class JPushBinding
    {
        public static string InitGameObject;
        public static void Init(string gameObject) { InitGameObject = gameObject; }
    }
}
