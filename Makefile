# 构建: C 替身(gcc) 与 .NET 解决方案, 全部输出到 bin\; make test 再运行 xunit 测试
BIN := bin
NATIVE := $(BIN)/libkernel32.so $(BIN)/DhScalePluNet.dll $(BIN)/AclasSDK.dll

.PHONY: all build test clean
all: build

$(BIN)/libkernel32.so: stubs/kernel32/kernel32.c
	mkdir -p $(BIN)
	gcc -shared -fPIC -O2 -Wall -o $@ $<

# Mono 按 DllImport 的名字在 bin\ 中找到这两个 ELF 共享库
$(BIN)/DhScalePluNet.dll: stubs/DhScalePluNet/DhScalePluNet.c
	mkdir -p $(BIN)
	gcc -shared -fPIC -O2 -Wall -o $@ $< -ldl

$(BIN)/AclasSDK.dll: stubs/AclasSDK/AclasSDK.c
	mkdir -p $(BIN)
	gcc -shared -fPIC -O2 -Wall -o $@ $< -lpthread

build: $(NATIVE)
	dotnet build DrasaRiaPOS.slnx -nologo -v q

test: build
	cd tests/bin && MONO_IOMAP=all xvfb-run -a -e /dev/stderr -s "-ac -screen 0 1280x1024x24" mono xunit.console.exe PosTests.dll -noshadow -appdomains denied

clean:
	rm -rf $(BIN) tests/bin */obj stubs/*/obj examples/*/obj
