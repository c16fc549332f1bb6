using Xunit;

// The platform parts (ConfigKeys, ServiceHelper, the Android stand-in's device) are static, as in the app.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
