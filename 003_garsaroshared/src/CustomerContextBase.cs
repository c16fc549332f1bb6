/*
 * Abstract per-customer context that saves Mongo objects and issues new version numbers.
 */
namespace garsaro.shared {
  public abstract class CustomerContextBase {
    public object CustomerId { get; set; }

    public abstract object SaveObject<T>(T obj) where T : BaseClasses.MongoObjectBase;
    public abstract long NewVersion();
  }

}
