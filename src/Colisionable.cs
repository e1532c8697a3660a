/// <summary>
/// Contract with two gotHit overloads (one also takes a location string), plus gotBombed and
/// getName.
/// </summary>
public interface Colisionable {
  void gotHit(float power);
  void gotHit(float power, string where);
  void gotBombed(string byWho);
  string getName();
}
