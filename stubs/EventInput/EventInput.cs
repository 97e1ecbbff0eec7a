namespace EventInput { }
