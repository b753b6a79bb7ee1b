// Compile placeholder (being written).
