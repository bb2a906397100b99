// The faces of the die, one to six (0..5): the face value is (int)number + 1.
public enum DiceNumber            { one, two, three, four, five, six }
