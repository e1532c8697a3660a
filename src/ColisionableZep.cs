/// <summary>
/// Extends Colisionable with one parameterless OneDown call that implementers must also provide.
/// </summary>
public interface ColisionableZep : Colisionable {
  void OneDown();
}
