// An emitter or anti-emitter; what it emits is set on its ProducerManager.
public class EmitterManager : UnitManager {
}
