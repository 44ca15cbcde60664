//Ad networks that AdManager lists
public interface AdSDKInterface {
}
