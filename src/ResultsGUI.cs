// The results screen's GUI state.
public class ResultsGUI {
}
