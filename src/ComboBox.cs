// The state of a drop-down list in the editor.
public class ComboBox {
}
